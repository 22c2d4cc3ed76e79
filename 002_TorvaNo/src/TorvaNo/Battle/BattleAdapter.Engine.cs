/*
 * Builds a battle in the external battle engine from the game's two parties, and turns what the
 * engine queued back into the game's own battle events. The constructor loads the engine's data,
 * creates a single battle, registers the player as client 0 and the enemy as client 1, starts a
 * state tracker, and sets up the engine AI for client 1; if any step throws, it records an error
 * instead. GenerateEventsFromQueue reads the same command records twice. The first pass works out
 * each battler's HP from before the call, and the second replays the records in order, carrying
 * that HP forward. GetInstanceByPokeId maps an engine poke id back to a member of the game party.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleEngine;
using BattleEngine.AI;
using BattleEngine.Core.Types;
using BattleEngine.Data.Loaders;
using BattleEngine.ServerCommand;
using BattleEngine.Section;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.Battle
{
    /// <summary>
    /// The adapter's engine side: the battle built from the two game parties, and the server
    /// command queue read back into the game's events.
    /// </summary>
    public partial class BattleAdapter
    {
        /// <summary>
        /// The engine reads its own data set (the "data" folder beside the program, copied there
        /// from 001_BattleEngine/data, as for the engine's example). A failure leaves the adapter
        /// in error state (HasError, Error).
        /// </summary>
        public BattleAdapter(List<DaldedorInstance> playerParty, List<DaldedorInstance> enemyParty, bool isWild,
            string trainerName = "", AiDifficulty difficulty = AiDifficulty.Normal, int activePerSide = 1)
        {
            _playerParty = playerParty;
            _enemyParty = enemyParty;
            _isWild = isWild;
            _trainerName = trainerName ?? "";
            _activePerSide = activePerSide;
            // Console.Out is captured before SuppressConsole runs, so the writer that was in place
            // before setup is kept in _originalConsole.
            _originalConsole = Console.Out;

            try
            {
                // Every setup step runs with the console suppressed; the catch block restores it
                // as well, so an exception partway through does not leave it suppressed.
                SuppressConsole();
                _registry = new DataRegistry(Path.Combine(AppContext.BaseDirectory, "data"));
                // The competitor kind follows isWild, and the rule is always Single.
                _ctx = global::BattleEngine.MainSystem.BattleSetup.CreateBattle(new global::BattleEngine.MainSystem.SetupParam
                {
                    Competitor = isWild ? BattleCompetitor.Wild : BattleCompetitor.Trainer,
                    Rule = BattleRule.Single,
                }, _registry);

                // Null party entries are skipped; each other member has its numeric ids resolved
                // before either party is converted into engine sources.
                foreach (var mon in playerParty.Concat(enemyParty)) if (mon != null) DaldedorConverter.ResolveNumericIds(mon);
                // Client 0 is the player and client 1 the enemy, matching ClientID 1 in the AI
                // setup below.
                RegisterParty(0, DaldedorConverter.TeamToSources(playerParty, _registry));
                RegisterParty(1, DaldedorConverter.TeamToSources(enemyParty, _registry));
                // The tracker is created only after both parties are registered, over the engine's
                // environment and the game's party lists.
                _tracker = new StateTracker(_ctx.BattleEnv, playerParty, enemyParty);

                // The enemy's AI: one flag set for every member of client 1, with the first table of
                // each kind the engine carries.
                var random = new BattleRandom();
                // Seeded from the clock's ticks, so the AI's random rolls differ from one battle
                // to the next.
                random.Initialize((ulong)DateTime.Now.Ticks);
                _aiFactory = new BattleAiFactory(random);
                _aiData = AiDataLoader.LoadFromEmbeddedResources();
                var aiParam = new BattleAiFactory.SetupParam { ClientID = 1 };
                // Every PokeFlags entry gets the same flag set, taken from the chosen difficulty.
                for (int i = 0; i < aiParam.PokeFlags.Length; i++) aiParam.PokeFlags[i] = MapDifficultyToFlags(difficulty);
                _aiFactory.Setup(new List<BattleAiFactory.SetupParam> { aiParam }, _ctx.BattleEnv,
                    new BattleSimulator(_ctx.MainModule, _ctx.BattleEnv, _ctx.WazaData), _ctx.WazaData);
                // Slots 0 to 5 of client 1 all get the same tables; FirstOrDefault passes the
                // default value when a table list is empty.
                for (byte slot = 0; slot < 6; slot++)
                    _aiFactory.SetTableData(1, slot, _aiData.BasicTables.FirstOrDefault(), _aiData.DoubleTables.FirstOrDefault(),
                        _aiData.ExpertTables.FirstOrDefault(), _aiData.PokechangeTable, _aiData.ItemTable);
                RestoreConsole();
            }
            catch (Exception ex)
            {
                RestoreConsole();
                // Fields assigned before the try stay set, but _registry, _ctx, _tracker and the
                // AI objects stay unassigned if the throw came before them.
                HasError = true;
                Error = ex.Message;
                GD.PrintErr("[Battle] Engine setup failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the commands the last engine call queued into the game's events, in queue order.
        /// HP in the events runs from the value before the call, worked back from the queued changes.
        /// </summary>
        private List<BattleEvent> GenerateEventsFromQueue()
        {
            var events = new List<BattleEvent>();
            var records = _ctx.Driver.GetServerCommandQueue().GetRecords();

            // Maps each poke id to its HP before the engine call. The engine has already applied
            // the queued changes, so the pass starts from current HP and undoes them: 40 HP now,
            // with a queued 30 damage and a 10 heal, gives 40 + 30 - 10 = 60.
            var hp = new Dictionary<int, int>();
            foreach (var rec in records)
            {
                if (rec.Command is ServerCommandType.OpHpMinus or ServerCommandType.OpHpMinusSyncWazaEff or ServerCommandType.OpHpPlus)
                {
                    int id = rec.Args[0];
                    if (!hp.ContainsKey(id)) hp[id] = (int)(GetUnitByPokeId(id)?.GetHP() ?? 0);
                    hp[id] += rec.Command == ServerCommandType.OpHpPlus ? -rec.Args[1] : rec.Args[1];
                }
            }
            // The key list is copied before the values are rewritten; the clamp keeps the start
            // value within 0 and max HP.
            foreach (var id in hp.Keys.ToList())
                hp[id] = Math.Clamp(hp[id], 0, (int)(GetUnitByPokeId(id)?.GetMaxHP() ?? 0));

            // Second pass, in queue order, emitting events; the running HP makes each event's
            // NewHp the value right after that change.
            foreach (var rec in records)
            {
                var a = rec.Args;
                // Args[0] is read as a poke id for every record, even those where it holds
                // something else, such as a weather id or a position.
                int pokeId = a.Length > 0 ? a[0] : 0;
                bool isPlayer = IsPlayerPokeId(pokeId);
                string name = GetDaldedorNameByPokeId(pokeId);
                switch (rec.Command)
                {
                    case ServerCommandType.MsgWaza:
                    {
                        var move = DataManager.Instance?.GetMove(a[1]);
                        events.Add(new MoveUsedEvent
                        {
                            IsPlayer = isPlayer, UserName = name, MoveName = move?.Name ?? $"Move #{a[1]}",
                            MoveEnum = (MoveId)a[1], MoveType = move?.Type ?? default, MoveCategory = move?.Category ?? default,
                        });
                        break;
                    }
                    // Advantage maps to 2x, Disadvantage to 0.5x, and any other affinity to 1x;
                    // the value is set only when the newest event is a DamageEvent on the same
                    // side.
                    case ServerCommandType.ActWazaDmg:
                        // Follows the HP change of the hit it tells of (the affinity line is a message).
                        if (events.LastOrDefault() is DamageEvent hit && hit.IsPlayer == isPlayer)
                            hit.Effectiveness = a[1] switch { (int)BattleTypeAffinityAbout.Advantage => 2f, (int)BattleTypeAffinityAbout.Disadvantage => 0.5f, _ => 1f };
                        break;
                    case ServerCommandType.OpHpMinus:
                    case ServerCommandType.OpHpMinusSyncWazaEff:
                    case ServerCommandType.OpHpPlus:
                    {
                        bool heal = rec.Command == ServerCommandType.OpHpPlus;
                        // Continuing the example, 60 minus 30 damage gives NewHp 30, then the 10
                        // heal gives 40; the first pass has already seeded every id seen here.
                        hp[pokeId] += heal ? a[1] : -a[1];
                        int maxHp = (int)(GetUnitByPokeId(pokeId)?.GetMaxHP() ?? 0);
                        if (heal)
                            events.Add(new HealEvent { IsPlayer = isPlayer, Amount = a[1], NewHp = hp[pokeId], MaxHp = maxHp });
                        else
                            events.Add(new DamageEvent { IsPlayer = isPlayer, Damage = a[1], NewHp = hp[pokeId], MaxHp = maxHp });
                        break;
                    }
                    case ServerCommandType.ActDead:
                        events.Add(new FaintEvent { IsPlayer = isPlayer, DaldedorName = name });
                        break;
                    case ServerCommandType.OpAddExp:
                    {
                        // A level-up is detected by comparing the engine's level with the game
                        // instance's level, for example 12 before and 13 after; only player
                        // members get an ExpGainEvent.
                        var mon = GetInstanceByPokeId(pokeId);
                        int newLevel = GetUnitByPokeId(pokeId)?.GetLevel() ?? 0;
                        if (mon != null && isPlayer)
                            events.Add(new ExpGainEvent { IsPlayer = true, DaldedorName = name, Exp = a[1], LevelUp = newLevel > mon.Level, OldLevel = mon.Level, NewLevel = newLevel });
                        break;
                    }
                    case ServerCommandType.OpSickSet:
                    {
                        var status = ConvertSickId(a[1]);
                        if (status != StatusCondition.None)
                            events.Add(new StatusEvent { IsPlayer = isPlayer, Status = status, DaldedorName = name });
                        break;
                    }
                    case ServerCommandType.OpCurePokeSick:
                    {
                        // The cured status is read from the game instance, so nothing is emitted
                        // when the instance shows no status.
                        var before = GetInstanceByPokeId(pokeId)?.Status ?? StatusCondition.None;
                        if (before != StatusCondition.None)
                            events.Add(new StatusEvent { IsPlayer = isPlayer, Status = before, Cured = true, DaldedorName = name });
                        break;
                    }
                    case ServerCommandType.ActRankUp:
                    case ServerCommandType.ActRankDown:
                    {
                        bool up = rec.Command == ServerCommandType.ActRankUp;
                        // The engine's stat id is shifted down by one before conversion; for a
                        // drop, the stage count is negated.
                        events.Add(new StatChangeEvent { IsPlayer = isPlayer, Stat = ConvertStatId(a[1] - 1), Stages = up ? a[2] : -a[2], DaldedorName = name });
                        break;
                    }
                    case ServerCommandType.ActWeatherStart:
                        // For weather records the weather id is in Args[0].
                        events.Add(new WeatherEvent { Started = true, Weather = ConvertWeatherId(a[0]) });
                        break;
                    case ServerCommandType.ActWeatherEnd:
                        events.Add(new WeatherEvent { Ended = true, Weather = ConvertWeatherId(a[0]) });
                        break;
                    case ServerCommandType.ActMemberOut:
                        // Only a recall from the player's first position gets a message; an enemy
                        // recall produces no event.
                        if (a[0] == (int)PokePosition.Pos1st0)
                            events.Add(new MessageEvent { IsPlayer = true, Message = "Come back, " + PlayerActiveDaldedor.DisplayName + "!" });
                        break;
                    case ServerCommandType.ActMemberIn:
                    {
                        bool player = a[0] == 0;
                        // The unit now active at position a[0] is looked up and mapped back to a
                        // party index; an index outside the party skips both events.
                        int idx = PokeIdToPartyIndex(GetActiveUnit((byte)a[0])?.GetID() ?? 0, player);
                        var party = player ? _playerParty : _enemyParty;
                        if (idx < 0 || idx >= party.Count) break;
                        // A wild battle gives "A wild X appeared!" and a trainer battle gives
                        // "<trainer> sent out X!".
                        events.Add(new MessageEvent { IsPlayer = player, Message = player ? "Go! " + party[idx].DisplayName + "!" : (_isWild ? "A wild " : _trainerName + " sent out ") + party[idx].DisplayName + (_isWild ? " appeared!" : "!") });
                        events.Add(new SwitchEvent { IsPlayer = player, NewDaldedor = party[idx] });
                        break;
                    }
                    case ServerCommandType.MsgStd:
                    case ServerCommandType.MsgSet:
                    case ServerCommandType.MsgStdSe:
                    case ServerCommandType.MsgSetSe:
                    {
                        int strId = a[1];
                        // The critical-hit line follows the hit it tells of.
                        if ((strId == 129 || strId == 577) && events.LastOrDefault(e => e is DamageEvent) is DamageEvent crit) crit.IsCritical = true;
                        // Lines the events already tell: the status set (StatusEvent shows it) and the
                        // player's recall (ActMemberOut above).
                        if (strId is BattleMessageId.DokuGet or BattleMessageId.MoudokuGet or BattleMessageId.YakedoGet or BattleMessageId.MahiGet or BattleMessageId.KoriGet or BattleMessageId.NemuriGet
                            || strId == 509 && isPlayer)
                            break;
                        // [a1] and [a2] are the first message arguments; the record's subject stands in
                        // when there are none.
                        var args = rec.MsgArgs?.TakeWhile(x => x != ServerCommandQueue.MsgArgTerminator).ToArray();
                        int subjectId = args != null && args.Length > 0 ? (int)args[0] : pokeId;
                        int refId = args != null && args.Length > 1 ? (int)args[1] : 0;
                        // A null result from FormatBattleMessage adds no event.
                        var text = FormatBattleMessage(strId, subjectId, refId, args);
                        if (text != null) events.Add(new MessageEvent { IsPlayer = isPlayer, Message = text });
                        break;
                    }
                }
            }
            return events;
        }

        /// <summary>
        /// The side comes from IsPlayerPokeId and the index from PokeIdToPartyIndex; an index
        /// outside that party returns null.
        /// </summary>
        private DaldedorInstance GetInstanceByPokeId(int pokeId)
        {
            bool isPlayer = IsPlayerPokeId(pokeId);
            int idx = PokeIdToPartyIndex(pokeId, isPlayer);
            var party = isPlayer ? _playerParty : _enemyParty;
            return idx >= 0 && idx < party.Count ? party[idx] : null;
        }
    }
}
