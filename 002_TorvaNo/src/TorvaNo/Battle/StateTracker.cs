/*
 * Turns differences in battle engine state into UI battle events. A caller runs SnapshotBefore to
 * capture every party member of both engine clients plus the field weather. It then lets the
 * engine advance and calls GenerateEvents, which captures each unit again and compares them field
 * by field to emit move, damage, heal, status, stat stage, faint, PP, experience and weather
 * events. Snapshots live in a fixed 2 by 6 array indexed by client and party slot, so
 * GenerateEvents depends on SnapshotBefore having filled the same slots. Client 0 is the player
 * and client 1 the enemy. Opening and forced switch events are built from the Godot party lists
 * alone, without reading the engine.
 */
using System;
using System.Collections.Generic;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Data;
using BattleEngine.Field;
using BattleEngine.Daldedor.Unit;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.Battle;

/// <summary>
/// Tracks state changes between engine ticks and produces string-based BattleEvent DTOs.
/// Snapshots game state BEFORE a step, then compares AFTER to generate events.
/// </summary>
public class StateTracker
{
    private readonly BattleEnv _battleEnv;
    private readonly List<DaldedorInstance> _playerParty;
    private readonly List<DaldedorInstance> _enemyParty;

    /// <summary>
    /// A slot that was never captured holds a default snapshot whose PP array is null. Slots are
    /// overwritten only when a unit exists there, so earlier captures stay in place otherwise.
    /// </summary>
    private PokeSnapshot[,] _snapshots;  // [clientId(2), partyIndex(6)]
    /// <summary>
    /// Kept as an int so it can be compared directly and later mapped by ConvertWeather.
    /// </summary>
    private int _weatherBefore;
    private int _groundBefore;

    public StateTracker(BattleEnv battleEnv, List<DaldedorInstance> playerParty, List<DaldedorInstance> enemyParty)
    {
        _battleEnv = battleEnv;
        _playerParty = playerParty;
        _enemyParty = enemyParty;
        _snapshots = new PokeSnapshot[2, 6];
    }

    // ── Snapshot / Diff ─────────────────────────────────────────

    /// <summary>Capture current state before a tick.</summary>
    public void SnapshotBefore()
    {
        for (byte clientId = 0; clientId < 2; clientId++)
        {
            var party = _battleEnv.GetPokeCon().GetPartyData(clientId);
            byte count = party.GetMemberCount();
            // The i < 6 bound keeps the index inside the fixed snapshot array even if the engine
            // reports more members.
            for (byte i = 0; i < count && i < 6; i++)
            {
                var unit = party.GetMemberDataConst(i);
                if (unit != null)
                    _snapshots[clientId, i] = PokeSnapshot.Capture(unit);
            }
        }
        _weatherBefore = (int)_battleEnv.GetFieldStatus().GetWeather();
        _groundBefore = (int)_battleEnv.GetFieldStatus().GetGround();
    }

    /// <summary>Compare current state to snapshot and return events.</summary>
    public List<BattleEvent> GenerateEvents(string? playerMoveName = null, string? enemyMoveName = null)
    {
        // Move events are added before any diffs, so consumers see the move before its effects.
        // Both use slot 0 and take the name from party index 0 of each side.
        var events = new List<BattleEvent>();

        // Move usage events (if moves were played this tick)
        if (playerMoveName != null)
            events.Add(new MoveUsedEvent { IsPlayer = true, SlotIndex = 0, MoveName = playerMoveName, UserName = GetDaldedorName(0, 0) });
        if (enemyMoveName != null)
            events.Add(new MoveUsedEvent { IsPlayer = false, SlotIndex = 0, MoveName = enemyMoveName, UserName = GetDaldedorName(1, 0) });

        // Per-Daldedor diffs
        for (byte clientId = 0; clientId < 2; clientId++)
        {
            bool isPlayer = (clientId == 0);
            var party = _battleEnv.GetPokeCon().GetPartyData(clientId);
            byte count = party.GetMemberCount();
            for (byte i = 0; i < count && i < 6; i++)
            {
                var unit = party.GetMemberDataConst(i);
                if (unit == null) continue;

                var before = _snapshots[clientId, i];
                var after = PokeSnapshot.Capture(unit);
                var plist = isPlayer ? _playerParty : _enemyParty;
                // Prefers the Godot party's display name and falls back to the engine source name,
                // then "???".
                string pokeName = i < plist.Count ? plist[i].DisplayName : (unit.GetSrcData()?.GetName() ?? "???");

                GD.Print($"[StateTracker] {(isPlayer ? "Player" : "Enemy")}[{i}] {pokeName}: HP {before.Hp}->{after.Hp}/{after.MaxHp} Sick {before.Sick}->{after.Sick} Dead {before.IsDead}->{after.IsDead}");

                // Damage / Heal
                if (after.Hp < before.Hp && before.Hp > 0)
                {
                    // Worked example: HP 45 to 30 gives Damage 15 and NewHp 30. The before.Hp > 0
                    // test means a unit already at 0 never yields damage. Effectiveness is fixed
                    // at 1 because the diff cannot tell how effective a hit was.
                    int dmg = (int)(before.Hp - after.Hp);
                    events.Add(new DamageEvent { IsPlayer = isPlayer, SlotIndex = i, Damage = dmg, NewHp = (int)after.Hp, MaxHp = (int)after.MaxHp, Effectiveness = 1f });
                }
                else if (after.Hp > before.Hp)
                {
                    // Any HP rise counts as a heal. For example, 20 to 35 gives Amount 15.
                    int heal = (int)(after.Hp - before.Hp);
                    events.Add(new HealEvent { IsPlayer = isPlayer, SlotIndex = i, Amount = heal, NewHp = (int)after.Hp, MaxHp = (int)after.MaxHp });
                }

                // Status changes
                if (after.Sick != before.Sick)
                {
                    // A direct change from one status to another emits only the new status, with
                    // no cure event for the old one.
                    if (after.Sick != PokeSick.None)
                    {
                        var status = ConvertSick(after.Sick);
                        events.Add(new StatusEvent { IsPlayer = isPlayer, SlotIndex = i, Status = status, Cured = false, DaldedorName = pokeName });
                    }
                    else if (before.Sick != PokeSick.None)
                    {
                        // A cure reports the status that was removed, because the new value is
                        // None.
                        var oldStatus = ConvertSick(before.Sick);
                        events.Add(new StatusEvent { IsPlayer = isPlayer, SlotIndex = i, Status = oldStatus, Cured = true, DaldedorName = pokeName });
                    }
                }

                // Stat stage changes (ranks are -6 to +6)
                EmitStatChange(events, isPlayer, i, pokeName, "Attack", before.AttackRank, after.AttackRank);
                // Each call adds an event only if that rank moved. For example, Defense rank -1 to
                // -3 gives Stages -2.
                EmitStatChange(events, isPlayer, i, pokeName, "Defense", before.DefenseRank, after.DefenseRank);
                EmitStatChange(events, isPlayer, i, pokeName, "Sp. Atk", before.SpAtkRank, after.SpAtkRank);
                EmitStatChange(events, isPlayer, i, pokeName, "Sp. Def", before.SpDefRank, after.SpDefRank);
                EmitStatChange(events, isPlayer, i, pokeName, "Speed", before.SpeedRank, after.SpeedRank);

                // Faint
                if (!before.IsDead && after.IsDead)
                    events.Add(new FaintEvent { IsPlayer = isPlayer, SlotIndex = i, DaldedorName = pokeName });

                // PP changes (player side only — syncs engine PP decreases back to UI)
                if (isPlayer)
                {
                    // Only the first four move slots are compared, matching the four PP values
                    // captured per unit.
                    for (byte m = 0; m < 4; m++)
                    {
                        if (after.PP[m] < before.PP[m])
                        {
                            // Only drops are reported, so restored PP produces no event.
                            events.Add(new PPDeductEvent { IsPlayer = true, SlotIndex = i, MoveIndex = m, NewPP = after.PP[m] });
                        }
                    }
                }

                // Exp changes (player side only)
                if (isPlayer)
                {
                    if (after.Exp > before.Exp)
                    {
                        // Worked example: Exp 1000 to 1150 gives 150. One event covers any number
                        // of level gains; for example, OldLevel 10 and NewLevel 12 come out as a
                        // single LevelUp event.
                        int gained = (int)(after.Exp - before.Exp);
                        bool leveledUp = after.Level > before.Level;
                        events.Add(new ExpGainEvent
                        {
                            IsPlayer = true,
                            SlotIndex = i,
                            Exp = gained,
                            LevelUp = leveledUp,
                            OldLevel = before.Level,
                            NewLevel = after.Level,
                            DaldedorName = pokeName
                        });
                    }
                }
            }
        }

        // Weather change
        int weatherAfter = (int)_battleEnv.GetFieldStatus().GetWeather();
        // A switch from one nonzero weather straight to another emits only Started for the new
        // weather. An ended event carries the old weather so the UI knows what stopped.
        if (weatherAfter != _weatherBefore)
        {
            if (weatherAfter != 0)
                events.Add(new WeatherEvent { IsPlayer = false, Started = true, Weather = ConvertWeather(weatherAfter) });
            else
                events.Add(new WeatherEvent { IsPlayer = false, Ended = true, Weather = ConvertWeather(_weatherBefore) });
        }

        return events;
    }

    /// <summary>
    /// Generates the opening send-out events for both sides.
    /// </summary>
    public List<BattleEvent> GenerateOpeningEvents(bool isWild)
    {
        var events = new List<BattleEvent>();

        // Enemy lead first (trainer battle only)
        if (!isWild && _enemyParty.Count > 0)
        {
            // Wild battles get no enemy switch event here; only trainer battles send out the enemy
            // lead first.
            events.Add(new SwitchEvent { IsPlayer = false, SlotIndex = 0, NewDaldedor = _enemyParty[0] });
        }

        // Player lead
        if (_playerParty.Count > 0)
        {
            // The player side gets a message followed by its switch event, both for party index 0.
            events.Add(new MessageEvent { IsPlayer = true, SlotIndex = 0, Message = $"Go! {_playerParty[0].DisplayName}!" });
            events.Add(new SwitchEvent { IsPlayer = true, SlotIndex = 0, NewDaldedor = _playerParty[0] });
        }

        return events;
    }

    /// <summary>
    /// Generates a switch event for a forced replacement.
    /// </summary>
    public List<BattleEvent> GenerateSwitchEvents(bool isPlayer, int newPartyIndex, string oldName)
    {
        var events = new List<BattleEvent>();
        var plist = isPlayer ? _playerParty : _enemyParty;
        // An out-of-range index returns an empty list instead of throwing. The switch always
        // targets slot 0.
        if (newPartyIndex >= 0 && newPartyIndex < plist.Count)
        {
            events.Add(new SwitchEvent { IsPlayer = isPlayer, SlotIndex = 0, NewDaldedor = plist[newPartyIndex], OldDaldedorName = oldName });
        }
        return events;
    }

    // ── Private helpers ─────────────────────────────────────────

    struct PokeSnapshot
    {
        public uint Hp;
        public uint MaxHp;
        public PokeSick Sick;
        public bool IsDead;
        public int AttackRank;
        public int DefenseRank;
        public int SpAtkRank;
        public int SpDefRank;
        public int SpeedRank;
        public ushort Item;
        /// <summary>
        /// Since PP is an array, each Capture allocates a new one. Copying the struct shares that
        /// array rather than duplicating it.
        /// </summary>
        public byte[] PP;
        public uint Exp;
        public byte Level;

        public static PokeSnapshot Capture(BattleUnit unit)
        {
            // Reads every compared value from the unit at one moment, so before and after
            // snapshots are taken the same way.
            var s = new PokeSnapshot
            {
                Hp = unit.GetHP(),
                MaxHp = unit.GetMaxHP(),
                Sick = unit.GetPokeSick(),
                IsDead = unit.IsDead(),
                AttackRank = unit.GetValue(ValueID.AttackRank),
                DefenseRank = unit.GetValue(ValueID.DefenceRank),
                SpAtkRank = unit.GetValue(ValueID.SpAttackRank),
                SpDefRank = unit.GetValue(ValueID.SpDefenceRank),
                SpeedRank = unit.GetValue(ValueID.AgilityRank),
                Item = unit.GetItem(),
                PP = new byte[4],
                Exp = unit.GetExp(),
                Level = unit.GetLevel()
            };
            // PP is read for all four slots whatever the unit's move count, and the result is
            // whatever WAZA_GetPP returns for each index.
            for (byte i = 0; i < 4; i++)
                s.PP[i] = unit.WAZA_GetPP(i);
            return s;
        }
    }

    /// <summary>
    /// Reads the unit straight from the engine party without checking the index against the member
    /// count.
    /// </summary>
    BattleUnit? GetUnit(byte clientId, byte partyIndex) =>
        _battleEnv.GetPokeCon().GetPartyData(clientId).GetMemberDataConst(partyIndex);

    string GetDaldedorName(byte clientId, byte partyIndex)
    {
        // Godot display names take priority, and the engine name is used only past the end of the
        // Godot list.
        var plist = clientId == 0 ? _playerParty : _enemyParty;
        if (partyIndex < plist.Count) return plist[partyIndex].DisplayName;
        var unit = GetUnit(clientId, partyIndex);
        return unit?.GetSrcData()?.GetName() ?? "???";
    }

    static void EmitStatChange(List<BattleEvent> events, bool isPlayer, int slot, string pokeName, string statName, int before, int after)
    {
        if (after != before)
        {
            // Positive stages mean a raise and negative ones a drop. For example, 0 to 2 gives +2.
            int stages = after - before;
            events.Add(new StatChangeEvent { IsPlayer = isPlayer, SlotIndex = slot, Stat = statName, Stages = stages, DaldedorName = pokeName });
        }
    }

    /// <summary>
    /// BadPoison cannot come back from this conversion, because the engine has one Poison.
    /// </summary>
    static StatusCondition ConvertSick(PokeSick sick) => sick switch
    {
        PokeSick.Burn => StatusCondition.Burn,
        PokeSick.Freeze => StatusCondition.Freeze,
        PokeSick.Paralysis => StatusCondition.Paralysis,
        PokeSick.Poison => StatusCondition.Poison,
        PokeSick.Sleep => StatusCondition.Sleep,
        _ => StatusCondition.None
    };

    /// <summary>
    /// Any value outside 0 to 4 maps to None, so an unknown weather still produces a WeatherEvent,
    /// but with Weather.None.
    /// </summary>
    static Weather ConvertWeather(int weather) => weather switch
    {
        0 => Weather.None,
        1 => Weather.Sun,
        2 => Weather.Rain,
        3 => Weather.Hail,
        4 => Weather.Sandstorm,
        _ => Weather.None
    };
}
