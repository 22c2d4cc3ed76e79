/*
 * Runs a turn-based battle between the player side (index 0) and the opposing side (index 1), held
 * in one shared BattleState, and returns each step as an ordered list of BattleEvent objects for a
 * caller to present. The static Start methods build the state and the helper processors, and every
 * processor reads and writes that same state. GetOpeningEvents is meant to be called once before
 * the first turn. Most public Process methods take one player choice, let the AI choose for the
 * enemy, run each action through ExecuteAction, call CheckFaints after every action, and then run
 * end-of-turn effects while the result is still Ongoing. CheckFaints sets the final result, sends
 * in the enemy's next battler, and grants experience, EVs and level-ups to the player's party.
 */
using System;
using System.Collections.Generic;
using TorvaNo.Data;
using TorvaNo.Systems;

namespace TorvaNo.Battle
{
    /// <summary>
    /// Core battle orchestrator. Manages turn sequencing, move execution,
    /// ability triggers, item effects, faint handling, and battle resolution.
    /// </summary>
    public class BattleEngine
    {
        /// <summary>
        /// The shared battle state. Every processor built in the constructor is handed this same
        /// object, so a change made by any of them is seen by all the others and by this engine.
        /// </summary>
        public BattleState State { get; }

        /// <summary>
        /// The helper processors are created once per engine in the constructor and are never
        /// replaced.
        /// </summary>
        private readonly AbilityProcessor _abilityProcessor;
        private readonly ItemProcessor _itemProcessor;
        private readonly MoveEffectProcessor _moveProcessor;
        private readonly BattleEndOfTurn _endOfTurn;
        private readonly BattleSwitchHandler _switchHandler;
        private readonly BattleAI _ai;

        /// <summary>
        /// Set by the first GetOpeningEvents call, so later calls return an empty list instead of
        /// replaying the opening.
        /// </summary>
        private bool _openingProcessed;

        /// <summary>What the leads' switch-in abilities and items did as the battle was set up.</summary>
        private List<BattleEvent> _switchInEvents = new List<BattleEvent>();

        /// <summary>
        /// Builds the processors in dependency order. The move processor needs the ability and item
        /// processors when it is constructed, and the later processors take the ones built before
        /// them.
        /// </summary>
        private BattleEngine(BattleState state)
        {
            State = state;
            _abilityProcessor = new AbilityProcessor(state);
            _itemProcessor = new ItemProcessor(state);
            _moveProcessor = new MoveEffectProcessor(state, _abilityProcessor, _itemProcessor);
            // These back-links to the move processor can only be filled in once it exists. They
            // are assigned here, before any battle action can run.
            _itemProcessor.MoveProcessor = _moveProcessor;
            _abilityProcessor.MoveProcessor = _moveProcessor;
            _endOfTurn = new BattleEndOfTurn(state, _abilityProcessor, _itemProcessor);
            _switchHandler = new BattleSwitchHandler(state, _abilityProcessor, _itemProcessor);
            // The AI gets the ability processor so it can judge ability effects when it chooses an
            // action.
            _ai = new BattleAI(state, _abilityProcessor);
        }

        /// <summary>
        /// Create a wild battle.
        /// </summary>
        public static BattleEngine StartWildBattle(
            List<DaldedorInstance> playerParty,
            DaldedorInstance wild,
            bool isNight = false,
            bool isWater = false,
            bool isCave = false)
        {
            // A wild battle always uses singles with a one-member enemy party, so the enemy side
            // has no living battler left as soon as this one faints.
            var enemyParty = new List<DaldedorInstance> { wild };
            var state = new BattleState(playerParty, enemyParty, BattleFormat.Singles)
            {
                IsWild = true,
                IsNight = isNight,
                IsWater = isWater,
                IsCave = isCave,
            };

            var engine = new BattleEngine(state);
            // The leads' switch-in effects are computed now but only handed out later by
            // GetOpeningEvents, after any weather announcement.
            engine._switchInEvents = engine._switchHandler.InitializeActiveSlots();
            return engine;
        }

        /// <summary>
        /// Create a trainer battle.
        /// </summary>
        public static BattleEngine StartTrainerBattle(
            List<DaldedorInstance> playerParty,
            List<DaldedorInstance> trainerParty,
            string trainerName,
            BattleFormat format = null)
        {
            // A null format, which is the default, falls back to singles.
            format ??= BattleFormat.Singles;
            var state = new BattleState(playerParty, trainerParty, format)
            {
                IsWild = false,
                TrainerName = trainerName,
            };

            var engine = new BattleEngine(state);
            engine._switchInEvents = engine._switchHandler.InitializeActiveSlots();
            return engine;
        }

        /// <summary>
        /// Process opening events (initial weather, then the leads' switch-in abilities and items).
        /// Call once after battle starts.
        /// </summary>
        public List<BattleEvent> GetOpeningEvents()
        {
            // A second or later call returns an empty list, so the opening cannot be shown twice.
            if (_openingProcessed)
                return new List<BattleEvent>();
            _openingProcessed = true;

            var events = new List<BattleEvent>();

            // Initial weather announcement
            if (State.CurrentWeather != Weather.None)
            {
                // Weather already set on the state is announced first, so it comes before any
                // switch-in effects.
                events.Add(new WeatherEvent
                {
                    Weather = State.CurrentWeather,
                    Started = true,
                });
            }

            // The stored switch-in events are appended as they were recorded when the battle was
            // created.
            events.AddRange(_switchInEvents);
            return events;
        }

        /// <summary>
        /// Process a player action and then the AI action, returning all generated events.
        /// </summary>
        public List<BattleEvent> ProcessTurn(BattleAction playerAction)
        {
            // The per-turn flow is: reset flags, pick the AI action, sort, mark damaging moves,
            // announce, execute with faint checks, then run end-of-turn effects.
            var events = new List<BattleEvent>();

            // Any result other than Ongoing (Win, Lose, Fled or Caught) makes further turns do
            // nothing and return an empty list.
            if (State.Result != BattleResultType.Ongoing)
                return events;

            // The turn number is advanced before anything in the turn runs.
            State.TurnNumber++;

            // Reset per-turn side and battler flags
            foreach (var sd in State.Sides)
            {
                // Guard flags and the ally-faint marker are cleared before any action.
                // AllyFaintedLastTurn, set by CheckFaints during one turn, therefore lasts until
                // the start of the next ProcessTurn call.
                sd.WideGuardActive = false;
                sd.QuickGuardActive = false;
                sd.AllyFaintedLastTurn = false;
                // Empty slots are skipped by the null-conditional call.
                foreach (var s in sd.ActiveSlots) s?.ResetTurnFlags();
            }

            // Echoed Voice decay: reset counter if turn used a different move
            if (State.EchoedVoiceUsedThisTurn)
            {
                // The counter grows only when the Echoed Voice flag is set when a turn starts. For
                // example, with the move used on turns 1 and 2, the counter is 1 at the start of
                // turn 2 and 2 at the start of turn 3. A turn without the move resets it to 0 at
                // the start of the next turn.
                State.EchoedVoiceCounter++;
                State.EchoedVoiceUsedThisTurn = false;
            }
            else
            {
                State.EchoedVoiceCounter = 0;
            }

            // This singles path only ever uses slot 0 on each side.
            var playerPkmn = State.PlayerActive;
            var enemyPkmn = State.EnemyActive;

            // The AI sees only the two battlers, not the player's chosen action.
            var aiAction = _ai.ChooseAction(enemyPkmn, playerPkmn);

            // Set side/user info on both actions
            aiAction.Side = 1;
            aiAction.SlotIndex = 0;
            aiAction.User = enemyPkmn;

            // The caller's action object is changed in place, and any Side, SlotIndex or User it
            // already carried is overwritten.
            playerAction.Side = 0;
            playerAction.SlotIndex = 0;
            playerAction.User = playerPkmn;

            // Sort actions by priority and speed
            var actions = new List<BattleAction> { playerAction, aiAction };
            // After sorting, the list order is the order in which the actions execute.
            SortActions(actions);

            // Mark ChosenMoveDamaging for actions this turn (Me First, Stomping Tantrum, etc.)
            MarkChosenMoveDamaging(actions);

            // Pre-turn item announcements (focus_punch "tightening focus")
            events.AddRange(EmitPreTurnAnnouncements(actions));

            // Execute actions in order
            foreach (var action in actions)
            {
                // A result reached earlier in the loop, for example by the first action, stops any
                // later action.
                if (State.Result != BattleResultType.Ongoing) break;

                // The battler is read from the active slot at execution time rather than from
                // action.User. If a switch earlier in the turn replaced it, the new occupant
                // carries out the action. An empty or fainted slot forfeits the action.
                var user = action.Side == 0 ? State.PlayerActive : State.EnemyActive;
                if (user == null || user.IsFainted) continue;

                // Pre-action events, the move or switch itself, and its effects are appended in
                // that order.
                events.AddRange(ExecuteAction(action, user));

                // Check faints after each action
                events.AddRange(CheckFaints());

                // Breaking here means a decisive faint ends the action loop before the slower side
                // acts.
                if (State.Result != BattleResultType.Ongoing) break;
            }

            // End-of-turn processing (only if battle continues)
            if (State.Result == BattleResultType.Ongoing)
            {
                // End-of-turn effects can also knock out battlers, so faints are checked again
                // afterwards.
                events.AddRange(_endOfTurn.Process());
                events.AddRange(CheckFaints());
            }

            return events;
        }

        /// <summary>
        /// Process multiple player actions and AI, returning all generated events.
        /// Supports both singles and doubles.
        /// </summary>
        public List<BattleEvent> ProcessTurnMulti(List<BattleAction> playerActions)
        {
            // This variant handles every format by working per slot instead of assuming slot 0.
            var events = new List<BattleEvent>();

            // A finished battle returns an empty list, as in ProcessTurn.
            if (State.Result != BattleResultType.Ongoing)
                return events;

            State.TurnNumber++;

            // Reset per-turn side and battler flags
            foreach (var side in State.Sides)
            {
                // The per-turn reset matches ProcessTurn, so flags from the previous turn never
                // carry into this one.
                side.WideGuardActive = false;
                side.QuickGuardActive = false;
                side.AllyFaintedLastTurn = false;
                foreach (var s in side.ActiveSlots) s?.ResetTurnFlags();
            }

            if (State.EchoedVoiceUsedThisTurn)
            {
                // The Echoed Voice counter follows the same rule as in ProcessTurn.
                State.EchoedVoiceCounter++;
                State.EchoedVoiceUsedThisTurn = false;
            }
            else
            {
                State.EchoedVoiceCounter = 0;
            }

            // The player actions are copied into a new list, so sorting does not reorder the
            // caller's list. They are used as given: their Side, SlotIndex and User are not filled
            // in here, and an action with a null User sorts with speed 0.
            var allActions = new List<BattleAction>(playerActions);

            // Generate AI actions for all enemy active slots
            for (int i = 0; i < State.Sides[1].ActiveSlots.Length; i++)
            {
                // Empty or fainted enemy slots get no action this turn.
                var enemy = State.Sides[1].ActiveSlots[i];
                if (enemy == null || enemy.IsFainted) continue;

                // Every AI choice is made against player slot 0, whatever the format. The battler
                // actually hit is decided later by ResolveTargets from the action's TargetSlot.
                var target = State.Sides[0].ActiveSlots[0];
                var aiAction = _ai.ChooseAction(enemy, target);
                aiAction.Side = 1;
                aiAction.SlotIndex = i;
                aiAction.User = enemy;
                allActions.Add(aiAction);
            }

            // Player and AI actions are sorted together, so the order follows priority and speed
            // across both sides.
            SortActions(allActions);

            // Mark ChosenMoveDamaging for actions this turn (Me First, Stomping Tantrum, etc.)
            MarkChosenMoveDamaging(allActions);

            // Pre-turn item announcements (focus_punch "tightening focus")
            events.AddRange(EmitPreTurnAnnouncements(allActions));

            foreach (var action in allActions)
            {
                if (State.Result != BattleResultType.Ongoing) break;

                // Users are looked up by side and slot at execution time, so a battler switched
                // into that slot earlier in the turn performs the action.
                var user = State.Sides[action.Side].GetSlot(action.SlotIndex);
                if (user == null || user.IsFainted) continue;

                events.AddRange(ExecuteAction(action, user));
                // There is no separate Result check after CheckFaints; the check at the top of the
                // next iteration ends the loop instead.
                events.AddRange(CheckFaints());
            }

            if (State.Result == BattleResultType.Ongoing)
            {
                // End-of-turn effects run once for the whole field, followed by one more faint
                // check.
                events.AddRange(_endOfTurn.Process());
                events.AddRange(CheckFaints());
            }

            return events;
        }

        /// <summary>
        /// Handle a flee attempt. In trainer battles, fleeing is not allowed.
        /// </summary>
        public List<BattleEvent> ProcessFlee()
        {
            // Flee resolution: trainer battles refuse, trapping can block, and otherwise the
            // escape is either guaranteed or rolled.
            var events = new List<BattleEvent>();
            // The attempt counter rises on every call, including refused and blocked ones, and is
            // passed to CanFlee below. The first attempt passes 1.
            State.FleeAttempts++;

            // A trainer battle refuses at once and gives the opponent no action.
            if (!State.IsWild)
            {
                events.Add(new MessageEvent { Message = "Can't escape from a trainer battle!" });
                events.Add(new FleeEvent { Success = false });
                return events;
            }

            // Trapping check: bound, trapped or ability-trapped mons can't flee
            var playerForFlee = State.PlayerActive;
            var enemyForFlee = State.EnemyActive;
            // A Ghost type skips every trapping check and, further down, escapes without a roll.
            bool isFleeImmuneGhost = playerForFlee.HasType(DaldedorType.Ghost);
            // A held Shed Shell also skips the trapping checks but, unlike a Ghost type, still
            // needs a passing roll unless Run Away or a Smoke Ball applies.
            if (!isFleeImmuneGhost && ItemProcessor.ResolveHeldItem(playerForFlee) != ItemId.ShedShell)
            {
                // The trapping sources are checked in order: the battler's own trapped flag,
                // remaining bind turns, and then a trapping ability on a living opponent.
                bool canBlock = playerForFlee.IsTrapped
                    || playerForFlee.BindTurns > 0;
                if (!canBlock && enemyForFlee != null && !enemyForFlee.IsFainted)
                    canBlock = _abilityProcessor.CheckTrapping(enemyForFlee, playerForFlee);
                if (canBlock)
                {
                    events.Add(new MessageEvent { Message = "Can't escape!" });
                    events.Add(new FleeEvent { Success = false });
                    // Still need to run enemy's turn
                    var flEnemyAct = _ai.ChooseAction(enemyForFlee, playerForFlee);
                    flEnemyAct.Side = 1;
                    flEnemyAct.User = enemyForFlee;
                    events.AddRange(ExecuteAction(flEnemyAct, enemyForFlee));
                    events.AddRange(CheckFaints());
                    return events;
                }
            }

            // Run Away, a held Smoke Ball or a Ghost type guarantees escape. Otherwise the outcome
            // comes from CanFlee, using both battlers and the attempt count.
            bool abilityRunAway = playerForFlee.Ability == AbilityId.RunAway;
            bool smokeBall = ItemProcessor.ResolveHeldItem(playerForFlee) == ItemId.SmokeBall;
            if (isFleeImmuneGhost || abilityRunAway || smokeBall || DamageCalculator.CanFlee(playerForFlee, enemyForFlee, State.FleeAttempts))
            {
                events.Add(new MessageEvent { Message = "Got away safely!" });
                events.Add(new FleeEvent { Success = true });
                // Setting Result to Fled makes later Process calls return early.
                State.Result = BattleResultType.Fled;
                events.Add(new BattleOverEvent { Result = BattleResultType.Fled });
            }
            else
            {
                events.Add(new MessageEvent { Message = "Can't escape!" });
                events.Add(new FleeEvent { Success = false });
                // Enemy still gets a turn
                var enemyAct = _ai.ChooseAction(enemyForFlee, playerForFlee);
                enemyAct.Side = 1;
                enemyAct.User = enemyForFlee;
                events.AddRange(ExecuteAction(enemyAct, enemyForFlee));
                events.AddRange(CheckFaints());
            }

            return events;
        }

        /// <summary>
        /// Handle a player switch and then AI turn.
        /// </summary>
        public List<BattleEvent> ProcessSwitch(int partyIndex)
        {
            // The checks run in this order: rooting, trapping, then Pursuit, and only then the
            // switch and the enemy's action.
            var events = new List<BattleEvent>();

            // Rooted mons can't switch out
            var currentPlayer = State.PlayerActive;
            // Rooting is checked before the Ghost and Shed Shell exemption, so neither of those
            // lets a rooted battler leave. A refused switch returns without giving the enemy an
            // action.
            if (currentPlayer != null && !currentPlayer.IsFainted && currentPlayer.HasVolatile("ingrain"))
            {
                events.Add(new MessageEvent { IsPlayer = true, SlotIndex = 0, 
                    Message = $"{currentPlayer.DisplayName} can't switch out because it's rooted!" });
                return events;
            }

            // Switch blockers: can't switch while trapped or by Shadow Tag/Arena Trap
            // Ghost types and Shed Shell holders are immune.
            bool isSwitchImmune = currentPlayer != null && !currentPlayer.IsFainted
                && (currentPlayer.HasType(DaldedorType.Ghost)
                    || ItemProcessor.ResolveHeldItem(currentPlayer) == ItemId.ShedShell);
            // Only a living active battler that is neither a Ghost type nor holding a Shed Shell
            // is tested for trapping. A fainted battler can always be replaced.
            if (currentPlayer != null && !currentPlayer.IsFainted && !isSwitchImmune)
            {
                if (currentPlayer.IsTrapped)
                {
                    events.Add(new MessageEvent { IsPlayer = true, SlotIndex = 0,
                        Message = $"{currentPlayer.DisplayName} can't switch out!" });
                    return events;
                }
                var enemy = State.EnemyActive;
                // A trapping ability only counts while the enemy is active and not fainted.
                if (enemy != null && !enemy.IsFainted
                    && _abilityProcessor.CheckTrapping(enemy, currentPlayer))
                {
                    events.Add(new MessageEvent { IsPlayer = true, SlotIndex = 0,
                        Message = $"{currentPlayer.DisplayName} can't switch out!" });
                    return events;
                }
            }

            // Pursuit: if enemy has Pursuit and is alive, it hits switching mon
            if (!State.EnemyActive.IsFainted && currentPlayer != null && !currentPlayer.IsFainted)
            {
                // If the enemy knows Pursuit with PP left, it hits the outgoing battler before the
                // switch happens.
                int pursuitIdx = FindMoveIndex(State.EnemyActive, MoveId.Pursuit);
                if (pursuitIdx >= 0)
                {
                    // The "switching" volatile marks the target as leaving only while this Pursuit
                    // resolves, and it is removed right after.
                    currentPlayer.AddVolatile("switching");
                    List<BattleDaldedor> pursTargets = new List<BattleDaldedor> { currentPlayer };
                    events.AddRange(_moveProcessor.ExecuteMove(State.EnemyActive, pursuitIdx, pursTargets));
                    currentPlayer.RemoveVolatile("switching");

                    // Check if switching mon fainted
                    events.AddRange(CheckFaints());
                    // If Pursuit knocks the battler out, no replacement is sent in by this method.
                    // End-of-turn effects run and the method returns.
                    if (currentPlayer.IsFainted)
                    {
                        if (State.Result == BattleResultType.Ongoing)
                            events.AddRange(_endOfTurn.Process());
                        return events;
                    }
                }
            }

            // Perform switch
            events.AddRange(_switchHandler.PerformSwitch(0, 0, partyIndex, false));

            // AI turn (skipped if Pursuit already acted as the AI move)
            bool pursuitAlreadyActed = FindMoveIndex(State.EnemyActive, MoveId.Pursuit) >= 0
                && events.Exists(e => e is MoveUsedEvent mue && mue.MoveEnum == MoveId.Pursuit);
            // The enemy's normal action is skipped when it still has Pursuit with PP and this call
            // recorded a Pursuit MoveUsedEvent, because Pursuit then stood in for its action.
            if (State.Result == BattleResultType.Ongoing && !State.EnemyActive.IsFainted && !pursuitAlreadyActed)
            {
                var playerPkmn = State.PlayerActive;
                var enemyPkmn = State.EnemyActive;
                var aiAction = _ai.ChooseAction(enemyPkmn, playerPkmn);
                aiAction.Side = 1;
                aiAction.User = enemyPkmn;
                events.AddRange(ExecuteAction(aiAction, enemyPkmn));
                events.AddRange(CheckFaints());
            }

            // End-of-turn effects follow the switch and the enemy's action, as in a normal turn.
            if (State.Result == BattleResultType.Ongoing)
                events.AddRange(_endOfTurn.Process());

            return events;
        }

        /// <summary>
        /// Returns the first move slot that holds moveId with PP left. It returns -1 when the
        /// battler, its instance or its move list is null, or when no such usable slot exists.
        /// </summary>
        private static int FindMoveIndex(BattleDaldedor pkmn, MoveId moveId)
        {
            if (pkmn?.Instance?.Moves == null) return -1;
            for (int i = 0; i < pkmn.Instance.Moves.Length; i++)
            {
                var slot = pkmn.Instance.Moves[i];
                if (slot != null && slot.MoveEnum == moveId && slot.CurrentPp > 0) return i;
            }
            return -1;
        }

        /// <summary>
        /// Handle a forced switch after a faint.
        /// </summary>
        public List<BattleEvent> ProcessForcedSwitch(int partyIndex)
        {
            // Only the given party member is sent into player slot 0. The AI gets no action and
            // end-of-turn effects are not run.
            var events = new List<BattleEvent>();
            events.AddRange(_switchHandler.PerformSwitch(0, 0, partyIndex, false));
            return events;
        }

        /// <summary>
        /// Use an item on a Daldedor. Then AI gets a free turn.
        /// </summary>
        public List<BattleEvent> ProcessItem(string itemId, int partyIndex)
        {
            var events = new List<BattleEvent>();
            // partyIndex indexes the player's whole party, so the item can target any member, not
            // just the active battler.
            var target = State.PlayerParty[partyIndex];

            events.Add(new MessageEvent
            {
                IsPlayer = true,
                Message = $"You used a {FormatItemName(itemId)}!",
            });
            // The first value Apply returns is discarded and only its message is used. A null or
            // empty message adds no event.
            var (_, itemMessage) = ItemEffects.Apply(itemId, target);
            if (!string.IsNullOrEmpty(itemMessage))
                events.Add(new MessageEvent { IsPlayer = true, Message = itemMessage });

            // The enemy then acts, so using an item spends the player's turn.
            if (State.Result == BattleResultType.Ongoing
                && State.EnemyActive != null && !State.EnemyActive.IsFainted)
            {
                var enemyAction = _ai.ChooseAction(State.EnemyActive, State.PlayerActive);
                enemyAction.Side = 1;
                enemyAction.User = State.EnemyActive;
                events.AddRange(ExecuteAction(enemyAction, State.EnemyActive));
                events.AddRange(CheckFaints());
            }

            if (State.Result == BattleResultType.Ongoing)
            {
                events.AddRange(_endOfTurn.Process());
                events.AddRange(CheckFaints());
            }

            return events;
        }

        /// <summary>
        /// Throw a Poke Ball at the wild Daldedor.
        /// </summary>
        public List<BattleEvent> ProcessCatch(string ballId)
        {
            var events = new List<BattleEvent>();

            // A catch is refused in a trainer battle without giving the opponent an action.
            if (!State.IsWild)
            {
                events.Add(new MessageEvent { Message = "Can't catch a trainer's Daldedor!" });
                return events;
            }

            var wild = State.EnemyActive;
            // CatchCalculator supplies both the shake count and the result. The CatchEvent reports
            // them before any message, so shakes can be animated first.
            var (shakes, success) = CatchCalculator.Calculate(wild, ballId, State);

            events.Add(new CatchEvent
            {
                Shakes = shakes,
                Success = success,
                BallId = ballId,
                DaldedorName = wild.DisplayName,
            });

            // On success, Result becomes Caught and the enemy gets no action. On failure the
            // message depends on the shake count: 0, 1 and 2 each have their own line, and 3 or
            // more share the last one.
            if (success)
            {
                State.Result = BattleResultType.Caught;
                events.Add(new MessageEvent { Message = $"Gotcha! {wild.DisplayName} was caught!" });
                events.Add(new BattleOverEvent { Result = BattleResultType.Caught });
            }
            else
            {
                // Ball failed, enemy gets a turn
                events.Add(new MessageEvent
                {
                    Message = shakes == 0 ? "Oh no! The Daldedor broke free!" :
                              shakes == 1 ? "Aww! It appeared to be caught!" :
                              shakes == 2 ? "Aargh! Almost had it!" :
                              "Shoot! It was so close, too!",
                });

                // A failed catch leaves the wild battler in play, and it acts unless it has
                // fainted.
                if (!wild.IsFainted)
                {
                    var enemyAction = _ai.ChooseAction(State.EnemyActive, State.PlayerActive);
                    enemyAction.Side = 1;
                    enemyAction.User = State.EnemyActive;
                    events.AddRange(ExecuteAction(enemyAction, State.EnemyActive));
                    events.AddRange(CheckFaints());
                }
            }

            // End-of-turn effects run after a failed throw. After a catch, Result is no longer
            // Ongoing, so they are skipped.
            if (State.Result == BattleResultType.Ongoing)
            {
                events.AddRange(_endOfTurn.Process());
                events.AddRange(CheckFaints());
            }

            return events;
        }

        /// <summary>
        /// Process a battle-usable item (X stats, Poké Dolls, Guard Spec, Dire Hit, etc.)
        /// </summary>
        public List<BattleEvent> ProcessBattleItem(string itemId)
        {
            var events = new List<BattleEvent>();
            // The string id is resolved to a numeric id and cast to ItemId for the checks below.
            // Without a DataManager instance it falls back to 0.
            var resolved = DataManager.Instance?.ResolveItemId(itemId) ?? 0;
            ItemId effectId = (ItemId)resolved;
            var player = State.PlayerActive;

            // Poké Doll / Fluffy Tail — escape from wild battle
            if (effectId == ItemId.PokeDoll || effectId == ItemId.FluffyTail)
            {
                // In a wild battle these items end the battle at once as a successful escape, with
                // no enemy action and no change to the flee counter.
                if (State.IsWild)
                {
                    events.Add(new MessageEvent { Message = "Got away safely!" });
                    events.Add(new FleeEvent { IsPlayer = true, Success = true });
                    State.Result = BattleResultType.Fled;
                    events.Add(new BattleOverEvent { Result = BattleResultType.Fled });
                    return events;
                }
                // In trainer battle, fall through to the normal item use message
            }

            // Every item reaches this line except an escape item used in a wild battle. A Poké
            // Doll or Fluffy Tail used against a trainer gets this message but matches no effect
            // below, so it only spends the turn.
            events.Add(new MessageEvent { IsPlayer = true, Message = $"You used a {FormatItemName(itemId)}!" });

            // X-items: boost a stat by 1 stage
            StatType? statBoost = effectId switch
            {
                ItemId.XAttack => StatType.Attack,
                ItemId.XDefense => StatType.Defense,
                ItemId.XSpeed => StatType.Speed,
                ItemId.XSpAtk => StatType.SpAttack,
                ItemId.XSpDef => StatType.SpDefense,
                ItemId.XAccuracy => StatType.Accuracy,
                _ => null
            };

            // An X item raises the active battler's stat by one stage through the move processor,
            // which appends its own events to the same list.
            if (statBoost.HasValue)
            {
                _moveProcessor.ApplyStatChange(player, statBoost.Value, 1, events);
            }
            else if (effectId == ItemId.GuardSpec)
            {
                // Guard Spec sets five turns of Mist on the player's side, replacing any count
                // already there.
                State.Sides[0].MistTurns = 5;
                events.Add(new MessageEvent { IsPlayer = true, Message = $"{player.DisplayName} is covered by a veil!" });
            }
            else if (effectId == ItemId.DireHit)
            {
                // Dire Hit sets the Focus Energy flag on the active battler.
                player.FocusEnergyActive = true;
                events.Add(new MessageEvent { IsPlayer = true, Message = $"{player.DisplayName} is getting pumped!" });
            }

            // As with other item uses, the enemy then acts and end-of-turn effects follow.
            if (State.Result == BattleResultType.Ongoing
                && State.EnemyActive != null && !State.EnemyActive.IsFainted)
            {
                var enemyAction = _ai.ChooseAction(State.EnemyActive, State.PlayerActive);
                enemyAction.Side = 1;
                enemyAction.User = State.EnemyActive;
                events.AddRange(ExecuteAction(enemyAction, State.EnemyActive));
                events.AddRange(CheckFaints());
            }

            if (State.Result == BattleResultType.Ongoing)
            {
                events.AddRange(_endOfTurn.Process());
                events.AddRange(CheckFaints());
            }

            return events;
        }

        /// <summary>
        /// Execute a forced switch (from Roar, etc.)
        /// </summary>
        public List<BattleEvent> ExecuteForceSwitch(bool isPlayer, int partyIndex, int slotIndex = 0)
        {
            // isPlayer maps to side 0, and otherwise to side 1. Only the switch is performed:
            // there is no AI action, faint check or end-of-turn processing.
            int side = isPlayer ? 0 : 1;
            return _switchHandler.PerformSwitch(side, slotIndex, partyIndex, false);
        }

        // =====================================================================
        // INTERNAL PROCESSING
        // =====================================================================

        private List<BattleEvent> ExecuteAction(BattleAction action, BattleDaldedor user)
        {
            // Runs one sorted action and returns its events. Faint checks are left to the caller.
            var events = new List<BattleEvent>();

            // Inject item announcement events that should precede this action
            if (action.PreActionEvents != null && action.PreActionEvents.Count > 0)
                events.AddRange(action.PreActionEvents);

            // Only Move and Switch are handled here. Any other action type, such as Flee, yields
            // just its pre-action events.
            switch (action.Type)
            {
                case BattleActionType.Move:
                    // Truant: alternate between moving and loafing
                    if (user.Ability == AbilityId.Truant)
                    {
                        // Truant alternates through the "truant" volatile. On turn 1 the battler
                        // moves and the volatile is added; on turn 2 it loafs and the volatile is
                        // removed; on turn 3 it moves again.
                        if (user.HasVolatile("truant"))
                        {
                            // Loafs this turn instead of moving
                            user.RemoveVolatile("truant");
                            events.Add(new MessageEvent
                            {
                                IsPlayer = user.SideIndex == 0, 
                                SlotIndex = user.SlotIndex,
                                Message = $"{user.DisplayName} is loafing around!",
                            });
                            // This break leaves the switch, so on a loafing turn MustRecharge is
                            // neither checked nor cleared.
                            break;
                        }
                        else
                        {
                            // Marks it as loafing for next turn
                            user.AddVolatile("truant");
                        }
                    }
                    
                    // Recharge: skip this turn if must recharge
                    if (user.MustRecharge)
                    {
                        // Recharging uses up this turn and clears the flag, so the next Move
                        // action runs normally.
                        user.MustRecharge = false;
                        events.Add(new MessageEvent
                        {
                            IsPlayer = user.SideIndex == 0,
                            SlotIndex = user.SlotIndex,
                            Message = $"{user.DisplayName} must recharge!",
                        });
                    }
                    // Determine targets
                    else
                    {
                        // Targets are resolved at execution time, so they reflect faints and
                        // switches from earlier in the turn.
                        var targets = ResolveTargets(user, action);
                        events.AddRange(_moveProcessor.ExecuteMove(user, action.MoveIndex, targets));
                    }
                    break;

                case BattleActionType.Switch:
                    // The switch uses the action's own Side and SlotIndex, not the user passed in.
                    events.AddRange(_switchHandler.PerformSwitch(
                        action.Side, action.SlotIndex, action.SwitchIndex, false));
                    break;
            }

            return events;
        }

        private List<BattleDaldedor> ResolveTargets(BattleDaldedor user, BattleAction action)
        {
            var targets = new List<BattleDaldedor>();
            // Default targets always come from the other side.
            var opposingSide = State.GetOpposingSide(user.SideIndex);

            // In singles the move's target type is not read. The only opponent is chosen if it is
            // alive; otherwise the list is empty.
            if (State.Format.ActivePerSide == 1)
            {
                // Singles: target the single active opponent
                var foe = opposingSide.ActiveSlots[0];
                if (foe != null && !foe.IsFainted)
                    targets.Add(foe);
                return targets;
            }

            // Doubles: resolve based on move target type
            var moveSlot = action.MoveIndex >= 0 && action.MoveIndex < user.Instance.Moves.Length
                ? user.Instance.Moves[action.MoveIndex]
                : null;

            // A MoveIndex outside the move list, such as -1, or an empty slot gives no move data,
            // and the first living foe is used.
            if (moveSlot == null)
            {
                // No move data — default to first alive foe
                foreach (var slot in opposingSide.ActiveSlots)
                {
                    if (slot != null && !slot.IsFainted)
                    {
                        targets.Add(slot);
                        break;
                    }
                }
                return targets;
            }

            // The data target strings map to target kinds. A missing move, a null target or an
            // unknown string becomes Normal. AllAllies has no case below, so it also behaves as
            // Normal single-target.
            var moveData = DataManager.Instance?.GetMove(moveSlot.MoveName);
            MoveTargetType targetType = moveData?.Target switch
            {
                "all-other-daldedor" => MoveTargetType.AllAdjacent,
                "all-opponents"     => MoveTargetType.AllAdjacentFoes,
                "all-daldedor"       => MoveTargetType.All,
                "users-field"       => MoveTargetType.UserSide,
                "opponents-field"   => MoveTargetType.FoeSide,
                "user"              => MoveTargetType.Self,
                "entire-field"      => MoveTargetType.EntireField,
                "all-allies"        => MoveTargetType.AllAllies,
                _                   => MoveTargetType.Normal,
            };

            switch (targetType)
            {
                case MoveTargetType.AllAdjacentFoes:
                    // Hits both opposing Daldedor, reduced damage in doubles
                    foreach (var slot in opposingSide.ActiveSlots)
                    {
                        if (slot != null && !slot.IsFainted)
                            targets.Add(slot);
                    }
                    // The spread flag is set only when two or more targets remain. For example, if
                    // one foe has fainted, the move hits the survivor without the flag.
                    if (targets.Count > 1)
                        user.SpreadMoveActive = true;
                    break;

                case MoveTargetType.AllAdjacent:
                    // Hits all other Daldedor on both sides
                    foreach (var side in State.Sides)
                    {
                        foreach (var slot in side.ActiveSlots)
                        {
                            // The user itself is excluded, but its ally is included.
                            if (slot != null && !slot.IsFainted && slot != user)
                                targets.Add(slot);
                        }
                    }
                    if (targets.Count > 1)
                        user.SpreadMoveActive = true;
                    break;

                // "All" also includes the user itself and its ally.
                case MoveTargetType.All:
                    foreach (var side in State.Sides)
                    {
                        foreach (var slot in side.ActiveSlots)
                        {
                            if (slot != null && !slot.IsFainted)
                                targets.Add(slot);
                        }
                    }
                    break;

                case MoveTargetType.Self:
                case MoveTargetType.UserSide:
                case MoveTargetType.FoeSide:
                case MoveTargetType.EntireField:
                    // Self, side and field moves return the user as their only target.
                    targets.Add(user);
                    break;

                default:
                    // Normal single-target
                    var target = action.TargetSlot >= 0 && action.TargetSlot < opposingSide.ActiveSlots.Length
                        ? opposingSide.ActiveSlots[action.TargetSlot]
                        : null;
                    // Re-target if the chosen target is gone or fainted
                    if (target == null || target.IsFainted)
                    {
                        // If TargetSlot is out of range or its battler has fainted, the first
                        // living foe in slot order takes its place. With no living foe, the list
                        // is empty.
                        foreach (var slot in opposingSide.ActiveSlots)
                        {
                            if (slot != null && !slot.IsFainted)
                            {
                                target = slot;
                                break;
                            }
                        }
                    }
                    if (target != null)
                        targets.Add(target);
                    break;
            }

            return targets;
        }
        /// <summary>
        /// Mark each battler's ChosenMoveDamaging if their chosen move is not a status move.
        /// Used by Me First, Stomping Tantrum, Temper Flare.
        /// </summary>
        private void MarkChosenMoveDamaging(List<BattleAction> actions)
        {
            // This runs after sorting and before any action, so the flags describe the choices
            // made for this turn.
            foreach (var a in actions)
            {
                // Non-move actions and actions without a user leave the flag unchanged.
                if (a.User == null || a.Type != BattleActionType.Move) continue;
                if (a.MoveIndex == -1)
                {
                    // Struggle — considered damaging
                    a.User.ChosenMoveDamaging = true;
                    continue;
                }
                // Other out-of-range indices and empty move slots also leave the flag as it was.
                if (a.MoveIndex < 0 || a.MoveIndex >= a.User.Instance.Moves.Length) continue;
                var slot = a.User.Instance.Moves[a.MoveIndex];
                if (slot == null) continue;
                var data = DataManager.Instance?.GetMove(slot.MoveName);
                // A move missing from the data also counts as damaging, because a null category is
                // not equal to Status.
                a.User.ChosenMoveDamaging = data?.Category != MoveCategory.Status;
            }
        }

        /// <summary>
        /// Emit pre-turn item announcements (e.g. focus_punch "tightening focus")
        /// so the UI can show them before the move animates.
        /// </summary>
        private List<BattleEvent> EmitPreTurnAnnouncements(List<BattleAction> actions)
        {
            var events = new List<BattleEvent>();
            // This runs after sorting and before any action executes, so the announcements appear
            // in execution order ahead of every move.
            foreach (var a in actions)
            {
                // Non-move actions, fainted users and out-of-range indices are skipped, so
                // Struggle (-1) is never announced.
                if (a.Type != BattleActionType.Move || a.User == null || a.User.IsFainted) continue;
                if (a.MoveIndex < 0 || a.MoveIndex >= a.User.Instance.Moves.Length) continue;
                var slot = a.User.Instance.Moves[a.MoveIndex];
                if (slot == null) continue;
                var data = DataManager.Instance?.GetMove(slot.MoveName);
                if (data == null) continue;

                // Focus Punch
                if (data.MoveEnum == MoveId.FocusPunch)
                {
                    events.Add(new MessageEvent
                    {
                        IsPlayer = a.User.SideIndex == 0,
                        SlotIndex = a.User.SlotIndex,
                        Message = $"{a.User.DisplayName} is tightening its focus!",
                    });
                }
            }
            return events;
        }

        /// <summary>
        /// Sort actions: switches first, then by priority (descending), then speed (descending).
        /// </summary>
        private void SortActions(List<BattleAction> actions)
        {
            // Priority and Speed are recomputed on every action each turn before the sort, so
            // values from earlier turns never persist.
            foreach (var action in actions)
            {
                if (action.Type == BattleActionType.Switch)
                {
                    // Switch and Flee get priority 7, which puts them ahead of any move whose data
                    // priority is below 7.
                    action.Priority = 7;
                    action.Speed = action.User?.GetEffectiveSpeed(State) ?? 0;
                }
                else if (action.Type == BattleActionType.Flee)
                {
                    action.Priority = 7;
                    action.Speed = action.User?.GetEffectiveSpeed(State) ?? 0;
                }
                else
                {
                    // Get move priority
                    if (action.User != null && action.MoveIndex >= 0 && action.MoveIndex < action.User.Instance.Moves.Length)
                    {
                        // For an index outside the move list or an empty slot, Priority is left as
                        // it already was on the action.
                        var slot = action.User.Instance.Moves[action.MoveIndex];
                        if (slot != null)
                        {
                            var data = DataManager.Instance?.GetMove(slot.MoveName);
                            // Missing move data counts as priority 0.
                            action.Priority = data?.Priority ?? 0;
                            // Prankster: +1 priority on status moves (Gen 7+)
                            if (action.User.Ability == AbilityId.Prankster
                                && data?.Category == MoveCategory.Status)
                                action.Priority += 1;
                        }
                    }

                    // Quick Claw / Quick Powder / Custap Berry: speed priority
                    action.Speed = action.User?.GetEffectiveSpeed(State) ?? 0;
                    // A speed-priority item check can produce events. They are stored on the
                    // action as PreActionEvents, so ExecuteAction shows them just before this
                    // action.
                    if (action.User != null && !action.User.IsFainted)
                    {
                        var events = new List<BattleEvent>();
                        if (_itemProcessor.CheckSpeedPriority(action.User, events))
                        {
                            // Boost speed so this action goes first (max speed)
                            action.Speed = 99999;
                            action.PreActionEvents = events;
                        }
                    }

                    // Stall: always move last within their priority bracket
                    if (action.User?.Ability == AbilityId.Stall)
                        action.Speed = -1;

                    // Lagging Tail / Full Incense: users of these holders always move last
                    if (action.User != null)
                    {
                        // These later assignments overwrite any earlier Speed value, including the
                        // 99999 set above.
                        var heldItemId = ItemProcessor.ResolveHeldItem(action.User);
                        if (heldItemId == ItemId.LaggingTail || heldItemId == ItemId.FullIncense)
                            action.Speed = -1;
                    }

                    // Trick Room: slower Daldedor move first (10000 - speed inverts the order)
                    if (State.TrickRoomTurns > 0 && action.Speed >= 0 && action.Speed < 99999)
                    {
                        // Under Trick Room, speeds of 80 and 120 become 9920 and 9880, so the
                        // slower battler sorts first. The values -1 and 99999 are left alone, so
                        // Stall, the slow items and speed-priority items keep their place.
                        action.Speed = 10000 - action.Speed;
                    }
                }
            }

            // Actions are ordered by descending priority, and then by descending speed within the
            // same priority.
            actions.Sort((a, b) =>
            {
                // Higher priority first
                int pCmp = b.Priority.CompareTo(a.Priority);
                if (pCmp != 0) return pCmp;
                // Higher speed first
                int sCmp = b.Speed.CompareTo(a.Speed);
                if (sCmp != 0) return sCmp;
                // Trick Room: already inverted in Speed value, but same speed = coin flip
                else
                {
                    // Equal priority and speed are settled by a fresh random draw on each
                    // comparison, so speed ties have no fixed order.
                    int speedBattle = BattleUtils.RandomInt(0, 1);
                    if (speedBattle != 0) return 1;
                    return -1;
                }

            });
        }

        /// <summary>
        /// Check for fainted Daldedor and handle XP/battle end.
        /// </summary>
        private List<BattleEvent> CheckFaints()
        {
            // This runs after every action and after end-of-turn effects. It is also the only
            // place the engine sets Win or Lose.
            var events = new List<BattleEvent>();

            // Both sides and every active slot are scanned on each call.
            foreach (var side in State.Sides)
            {
                for (int i = 0; i < side.ActiveSlots.Length; i++)
                {
                    var pkmn = side.ActiveSlots[i];
                    if (pkmn == null) continue;

                    // Fainted with HP at 0; a battler that stays in its slot after fainting
                    // (awaiting a replacement, or with none left in doubles) is reported once.
                    if (pkmn.IsFainted && pkmn.Instance.CurrentHp <= 0 && !pkmn.HasVolatile("faint_reported"))
                    {
                        // The volatile stops a battler that stays in its slot from producing faint
                        // events again on later calls.
                        pkmn.AddVolatile("faint_reported");
                        bool isPlayer = side.SideIndex == 0;
                        events.Add(new FaintEvent
                        {
                            IsPlayer = isPlayer,
                            SlotIndex = i,
                            DaldedorName = pkmn.DisplayName,
                        });
                        events.Add(new MessageEvent
                        {
                            IsPlayer = isPlayer,
                            SlotIndex = i,
                            Message = $"{pkmn.DisplayName} fainted!",
                        });

                        // Mark that an ally fainted this turn
                        side.AllyFaintedLastTurn = true;

                        // Grant XP to player's Daldedor when enemy faints
                        if (!isPlayer)
                        {
                            // Experience is granted for each fainted enemy before its replacement
                            // is sent in.
                            events.AddRange(GrantExperience(pkmn));

                            // Check if enemy has another Daldedor to switch in
                            if (side.HasAliveDaldedor())
                            {
                                // The first living team member not already active replaces the
                                // fainted enemy in the same slot. Player faints get no automatic
                                // replacement here.
                                int next = FindNextAlive(side);
                                if (next >= 0)
                                    events.AddRange(_switchHandler.PerformSwitch(side.SideIndex, i, next, false));
                            }
                        }
                    }
                }
            }

            // Check for battle end
            if (!State.Sides[1].HasAliveDaldedor())
            {
                // The enemy side is checked first, so if both sides run out at once the result is
                // Win. Prize money is stored on the state and also reported in the event.
                State.Result = BattleResultType.Win;
                int money = CalculatePrizeMoney();
                State.PrizeMoney = money;
                events.Add(new BattleOverEvent { Result = BattleResultType.Win, Money = money, TrainerName = State.TrainerName });
            }
            else if (!State.Sides[0].HasAliveDaldedor())
            {
                // Lose is only reached while the enemy side still has a living battler.
                State.Result = BattleResultType.Lose;
                events.Add(new BattleOverEvent { Result = BattleResultType.Lose });
            }

            return events;
        }

        private int FindNextAlive(BattleSide side)
        {
            // Returns the Team index of the first member with HP above 0 that is not already in a
            // slot as a living battler, or -1 if there is none.
            for (int i = 0; i < side.Team.Count; i++)
            {
                if (side.Team[i].CurrentHp > 0)
                {
                    // Check it's not already active
                    bool isActive = false;
                    foreach (var slot in side.ActiveSlots)
                    {
                        // Instances are compared by reference, so the same member is recognised
                        // even when it is wrapped in a different slot object.
                        if (slot != null && slot.Instance == side.Team[i] && !slot.IsFainted)
                        {
                            isActive = true;
                            break;
                        }
                    }
                    if (!isActive) return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Grant experience to player's party Daldedor after defeating a wild/trainer Daldedor.
        /// </summary>
        private List<BattleEvent> GrantExperience(BattleDaldedor fainted)
        {
            var events = new List<BattleEvent>();
            var side = State.Sides[0]; // player side
            var dm = DataManager.Instance;

            var species = dm?.GetSpecies(fainted.Instance.SpeciesDexNumber);
            // Base experience defaults to 64 when the species is missing, and a non-positive value
            // becomes 50.
            int baseExp = species?.BaseExp ?? 64;
            if (baseExp <= 0) baseExp = 50;

            int faintedLevel = fainted.Instance.Level;

            // scalingEXP: a living party member holding item 193 shares exp with the party
            bool scalingEXP = false;
            // A single living holder is enough, and the loop stops at the first one found.
            foreach (var pkmn in side.Team)
            {
                if (pkmn.CurrentHp > 0 && dm?.ResolveItemId(pkmn.HeldItemId) == 193)
                {
                    scalingEXP = true;
                    break;
                }
            }

            // The active player Daldedor always gets exp; other living party Daldedor only with scalingEXP
            var activePl = State.PlayerActive?.Instance;

            for (int i = 0; i < side.Team.Count; i++)
            {
                var pkmn = side.Team[i];
                if (pkmn.CurrentHp <= 0 && pkmn.Level >= GameConstants.MaxLevel)
                    continue; // dead & already max level — skip

                // Cap check
                if (pkmn.Level >= GameConstants.MaxLevel) continue;

                // The check compares the member with the active battler's instance by reference.
                // The active battler is rewarded whether or not anyone holds item 193.
                bool isActive = (pkmn == activePl);
                if (!isActive && !scalingEXP)
                    continue; // only active Daldedor (or scaling exp) gets exp

                // Skip fainted non-active Daldedor
                if (!isActive && pkmn.CurrentHp <= 0)
                    continue;

                // Calculate exp: (baseExp * faintedLevel) / 5
                float exp = (baseExp * faintedLevel) / 5f;
                // This floor only matters when baseExp times the foe's level is below 5.
                if (exp < 1) exp = 1;

                // Non-active alive Daldedor get half
                if (!isActive)
                    exp /= 2f;

                // Level-difference scaling: (2*foeLv + 10)^2.5 / (foeLv + myLv + 10)^2.5
                float exp1 = 2f * faintedLevel + 10f;
                float exp2 = faintedLevel + pkmn.Level + 10f;
                double expPower = Math.Pow(exp1, 2.5);
                double expPower2 = Math.Pow(exp2, 2.5);
                // For example, base experience 64 with the foe at level 10 gives exp 128. At level
                // 10 the ratio is (30/30)^2.5 = 1, so finalExp is 129. At level 5 the ratio is
                // (30/25)^2.5 ≈ 1.577, giving about 202.9.
                float finalExp = (float)(exp * (expPower / expPower2) + 1);

                // Trainer battle bonus: 1.5x
                if (!State.IsWild)
                    finalExp *= 1.5f;

                // Held item 208: 1.5x
                if (dm?.ResolveItemId(pkmn.HeldItemId) == 208)
                    finalExp *= 1.5f;

                // Happiness boost
                if (pkmn.Happiness >= 220)
                    finalExp *= 1.2f;

                // Global rate
                finalExp *= DebugSettings.Instance.ExpMultiplier;

                // The multipliers stack before the global rate: a trainer win with item 208 and
                // happiness of at least 220 gives 1.5 × 1.5 × 1.2 = 2.7 times. The result is
                // truncated and kept at least 1, so 202.9 becomes 202.
                int finalExpValue = Math.Max(1, (int)finalExp);
                events.Add(new MessageEvent
                {
                    IsPlayer = true,
                    Message = $"{pkmn.DisplayName} gained {finalExpValue} Exp. Points!",
                });

                // Level up check
                pkmn.CurrentExp += finalExpValue;

                // EV gain from fainted species
                if (species?.EvYield != null)
                {
                    // EVs come from the fainted species' yield and are added before the level-up
                    // loop, so they are in place when RecalculateStats runs.
                    ApplyEvGain(pkmn, species.EvYield);
                }

                bool leveledUp = false;
                // CurrentExp holds progress within the current level, and RecalculateStats
                // refreshes ExpToNextLevel on each pass, so one large gain can raise several
                // levels. For example, 90 + 129 = 219 against a threshold of 100 leaves 119 at the
                // new level, and the loop stops if the next threshold is 150. The > 0 check stops
                // the loop on a zero threshold.
                while (pkmn.CurrentExp >= pkmn.ExpToNextLevel
                    && pkmn.ExpToNextLevel > 0
                    && pkmn.Level < GameConstants.MaxLevel)
                {
                    pkmn.CurrentExp -= pkmn.ExpToNextLevel;
                    pkmn.Level++;
                    RecalculateStats(pkmn);
                    leveledUp = true;
                    // Track level-up for happiness
                    Data.HappinessManager.OnLevelUp(pkmn);
                }

                // Only the active battler gets an ExpGainEvent. Other members get only the text
                // messages.
                if (isActive)
                {
                    events.Add(new ExpGainEvent
                    {
                        IsPlayer = true,
                        Exp = finalExpValue,
                        LevelUp = leveledUp,
                        NewLevel = pkmn.Level,
                        DaldedorName = pkmn.DisplayName,
                    });
                }

                if (leveledUp)
                {
                    events.Add(new MessageEvent
                    {
                        IsPlayer = true,
                        Message = $"{pkmn.DisplayName} grew to Lv. {pkmn.Level}!",
                    });
                }
            }

            return events;
        }

        /// <summary>
        /// Recalculate a Daldedor instance's stats after level-up.
        /// </summary>
        private void RecalculateStats(DaldedorInstance pkmn)
        {
            // Without species data nothing is recomputed, including ExpToNextLevel.
            var species = DataManager.Instance?.GetSpecies(pkmn.SpeciesDexNumber);
            if (species == null) return;

            // Max HP is read before the stats are recomputed, so the difference can be added to
            // current HP below.
            int oldMaxHp = pkmn.MaxHp;
            DaldedorFactory.CalculateStats(pkmn, species);

            // HP rises by the same amount as max HP, so damage already taken carries over. For
            // example, 30/50 becoming 53 max gives 33/53. A fainted Daldedor stays at 0.
            if (pkmn.CurrentHp > 0)
                pkmn.CurrentHp += pkmn.MaxHp - oldMaxHp;

            // Recalculate ExpToNextLevel for the new level
            pkmn.ExpToNextLevel = DataManager.Instance?.GetExpToNextLevel(species.GrowthRate, pkmn.Level) ?? 100;
        }

        /// <summary>
        /// Apply EV gains from a fainted species to a Daldedor instance.
        /// Caps each stat at 252 and total at 510 via the given StatBlock.
        /// </summary>
        private static void ApplyEvGain(DaldedorInstance pkmn, StatBlock evGain)
        {
            // A null EV block is created before the yield check, so the member ends up with a
            // block even when nothing is gained.
            if (pkmn.EVs == null) pkmn.EVs = new StatBlock();
            if (evGain == null) return;

            // The current total is computed once and carried through each AddEv call by ref. Gains
            // earlier in the order, from HP first to Speed last, use up the 510 budget first.
            int total = pkmn.EVs.Hp + pkmn.EVs.Attack + pkmn.EVs.Defense
                      + pkmn.EVs.SpAttack + pkmn.EVs.SpDefense + pkmn.EVs.Speed;
            pkmn.EVs.Hp = AddEv(pkmn.EVs.Hp, evGain.Hp, 252, 510, ref total);
            pkmn.EVs.Attack = AddEv(pkmn.EVs.Attack, evGain.Attack, 252, 510, ref total);
            pkmn.EVs.Defense = AddEv(pkmn.EVs.Defense, evGain.Defense, 252, 510, ref total);
            pkmn.EVs.SpAttack = AddEv(pkmn.EVs.SpAttack, evGain.SpAttack, 252, 510, ref total);
            pkmn.EVs.SpDefense = AddEv(pkmn.EVs.SpDefense, evGain.SpDefense, 252, 510, ref total);
            pkmn.EVs.Speed = AddEv(pkmn.EVs.Speed, evGain.Speed, 252, 510, ref total);
        }

        private static int AddEv(int current, int gain, int singleCap, int totalCap, ref int total)
        {
            // The room is the smaller of the gain, the per-stat room and the total room. For
            // example, a stat at 250 with total 500 and a gain of 3 gets min(3, 2, 10) = 2, ending
            // at 252 with total 502.
            int space = Math.Min(gain, singleCap - current);
            space = Math.Min(space, totalCap - total);
            // No room, an existing overflow or a non-positive gain leaves the value unchanged.
            if (space <= 0) return current;
            total += space;
            return current + space;
        }

        private int CalculatePrizeMoney()
        {
            // Simple prize money formula: highest enemy Daldedor level * 8 * 4
            if (State.IsWild) return 0;
            // Every enemy party member counts, fainted or not. For example, a highest level of 20
            // gives 20 × 8 × 4 = 640, times MoneyMultiplier. An empty party gives 0.
            int total = 0;
            foreach (var pkmn in State.EnemyParty)
            {
                if (pkmn.Level > total)
                    total = pkmn.Level;
            }
            return total * 8 * 4 * DebugSettings.Instance.MoneyMultiplier; // rough approximation
        }

        private static string FormatItemName(string itemId)
        {
            // A null or empty id reads as "item". Otherwise only underscores change, so "x_attack"
            // becomes "x attack".
            if (string.IsNullOrEmpty(itemId)) return "item";
            return itemId.Replace("_", " ");
        }
    }
}
