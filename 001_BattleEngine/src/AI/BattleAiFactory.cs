/*
 * Builds and keeps the AI judge objects for each client and party slot, then hands the right set
 * to a shared AiActionDirector when a decision is needed. Setup creates one entry per slot whose
 * flags are nonzero, holding one judge per set flag; all of them share the factory's BattleRandom
 * and the battle objects passed in. SetTableData then loads tables into judges that already exist,
 * so it must run after Setup. SetBattleAi empties the director, resets the chosen slot's judges
 * with the new exec parameters and registers them in a fixed order.
 */
#nullable enable
using System;
using System.Collections.Generic;
using BattleEngine.BattleEnv;
using BattleEngine.Event;

namespace BattleEngine.AI
{
    /// <summary>
    /// AI判定データ：バトルAI工場
    /// </summary>
    public class BattleAiFactory
    {
        /// <summary>
        /// One client's input to Setup. PokeFlags is read at indices 0 to 5, so it needs at least
        /// six entries, and an entry with no flags set gets no judges.
        /// </summary>
        public class SetupParam
        {
            public byte ClientID;
            public AiFlag[] PokeFlags = new AiFlag[6];
        }

        /// <summary>
        /// Shared with the director and with every judge made here, so all AI choices draw from one
        /// random stream.
        /// </summary>
        private readonly BattleRandom _random;
        private readonly AiActionDirector _director;
        /// <summary>
        /// Keyed by GetHash(clientID, pokeIdx) and holds only slots whose flags were nonzero.
        /// </summary>
        private readonly Dictionary<int, JudgeEntry> _judgeMap = new();
        private BattleEnv.BattleEnv? _battleEnv;
        private BattleSimulator? _simulator;
        /// <summary>
        /// Set by Setup and passed on by SetTableData with a null-forgiving operator, so
        /// SetTableData must follow Setup.
        /// </summary>
        private IWazaDataProvider? _wazaData;

        public BattleAiFactory(BattleRandom random)
        {
            _random = random;
            _director = new AiActionDirector(random);
        }

        public AiActionDirector GetDirector() => _director;

        public void Setup(List<SetupParam> setupParams, BattleEnv.BattleEnv battleEnv, BattleSimulator simulator, IWazaDataProvider wazaData)
        {
            _battleEnv = battleEnv;
            _simulator = simulator;
            _wazaData = wazaData;

            foreach (var param in setupParams)
            {
                for (int pokeIdx = 0; pokeIdx < 6; pokeIdx++)
                {
                    AiFlag flags = param.PokeFlags[pokeIdx];
                    // default means no flag bits are set, so the slot gets no entry and later
                    // SetTableData and SetBattleAi calls find nothing for it.
                    if (flags == default) continue;

                    int hash = GetHash(param.ClientID, (byte)pokeIdx);
                    var entry = new JudgeEntry { Flags = flags };

                    // Each set flag gets its own judge, built with the same client ID and battle
                    // objects, so one slot can hold several judges at once.
                    if (flags.HasFlag(AiFlag.Basic))
                    {
                        entry.Basic = new BattleAiBasic(_random);
                        entry.Basic.Setup(battleEnv, simulator, param.ClientID, wazaData);
                    }
                    if (flags.HasFlag(AiFlag.Double))
                    {
                        entry.Double = new BattleAiDouble(_random);
                        entry.Double.Setup(battleEnv, simulator, param.ClientID, wazaData);
                    }
                    if (flags.HasFlag(AiFlag.Expert))
                    {
                        entry.Expert = new BattleAiExpert(_random);
                        entry.Expert.Setup(battleEnv, simulator, param.ClientID, wazaData);
                    }
                    if (flags.HasFlag(AiFlag.Strong))
                    {
                        entry.Strong = new BattleAiStrong(_random);
                        entry.Strong.Setup(battleEnv, simulator, param.ClientID, wazaData);
                    }
                    if (flags.HasFlag(AiFlag.Allowance))
                    {
                        entry.Allowance = new BattleAiAllowance(_random);
                        entry.Allowance.Setup(battleEnv, simulator, param.ClientID, wazaData);
                    }
                    if (flags.HasFlag(AiFlag.Pokechange))
                    {
                        entry.Pokechange = new BattleAiPokechange(_random);
                        entry.Pokechange.Setup(battleEnv, simulator, param.ClientID, wazaData);
                    }
                    if (flags.HasFlag(AiFlag.Item))
                    {
                        entry.ItemUse = new BattleAiItemUse(_random);
                        entry.ItemUse.Setup(battleEnv, simulator, param.ClientID, wazaData);
                    }

                    // Overwrites any entry already stored under this key, whether from a client
                    // listed twice in setupParams or from an earlier Setup call.
                    _judgeMap[hash] = entry;
                }
            }
        }

        public void SetTableData(byte clientID, byte pokeIdx,
            AiWazaTableList? basicTable, AiWazaTableList? doubleTable, AiWazaTableList? expertTable,
            AiPokechangeTableList? pokechangeTable, AiItemTableList? itemTable)
        {
            int hash = GetHash(clientID, pokeIdx);
            // Slots that Setup skipped are ignored without error.
            if (!_judgeMap.TryGetValue(hash, out var entry)) return;

            // A table is loaded only when both the table and the matching judge exist; Strong and
            // Allowance judges take no table here.
            if (basicTable != null && entry.Basic != null)
                entry.Basic.SetTableData(basicTable, _wazaData!);
            if (doubleTable != null && entry.Double != null)
                entry.Double.SetTableData(doubleTable, _wazaData!);
            if (expertTable != null && entry.Expert != null)
                entry.Expert.SetTableData(expertTable, _wazaData!);
            if (pokechangeTable != null && entry.Pokechange != null)
                entry.Pokechange.SetTableData(pokechangeTable);
            if (itemTable != null && entry.ItemUse != null)
                entry.ItemUse.SetTableData(itemTable);
        }

        public void SetBattleAi(byte clientID, byte pokeIdx, AiExecParam execParam)
        {
            // Cleared before the lookup, so an unknown slot leaves the director with no judges
            // rather than those of the previous slot.
            _director.ClearJudge();

            int hash = GetHash(clientID, pokeIdx);
            if (!_judgeMap.TryGetValue(hash, out var entry)) return;

            // Judges are registered in the order Basic, Double, Expert, Strong, Allowance,
            // Pokechange, ItemUse, and each one is cleared and given execParam before it is
            // registered.
            if (entry.Basic != null)
            {
                entry.Basic.Clear();
                entry.Basic.SetExecParam(execParam);
                _director.AddJudge(entry.Basic);
            }
            if (entry.Double != null)
            {
                entry.Double.Clear();
                entry.Double.SetExecParam(execParam);
                _director.AddJudge(entry.Double);
            }
            if (entry.Expert != null)
            {
                entry.Expert.Clear();
                entry.Expert.SetExecParam(execParam);
                _director.AddJudge(entry.Expert);
            }
            if (entry.Strong != null)
            {
                entry.Strong.Clear();
                entry.Strong.SetExecParam(execParam);
                _director.AddJudge(entry.Strong);
            }
            if (entry.Allowance != null)
            {
                entry.Allowance.Clear();
                entry.Allowance.SetExecParam(execParam);
                _director.AddJudge(entry.Allowance);
            }
            if (entry.Pokechange != null)
            {
                entry.Pokechange.Clear();
                entry.Pokechange.SetExecParam(execParam);
                _director.AddJudge(entry.Pokechange);
            }
            if (entry.ItemUse != null)
            {
                entry.ItemUse.Clear();
                entry.ItemUse.SetExecParam(execParam);
                _director.AddJudge(entry.ItemUse);
            }
        }

        /// <summary>
        /// Distinct for every pair while pokeIdx stays below 100; for example, client 2 slot 3
        /// gives 203 and client 3 slot 0 gives 300.
        /// </summary>
        private static int GetHash(byte clientID, byte pokeIdx) => clientID * 100 + pokeIdx;

        /// <summary>
        /// Per-slot record of the judges Setup made, where a field stays null when its flag was not
        /// set.
        /// </summary>
        private class JudgeEntry
        {
            public BattleAiBasic? Basic;
            public BattleAiDouble? Double;
            public BattleAiExpert? Expert;
            public BattleAiStrong? Strong;
            public BattleAiAllowance? Allowance;
            public BattleAiPokechange? Pokechange;
            public BattleAiItemUse? ItemUse;
            public AiFlag Flags;
        }
    }
}
