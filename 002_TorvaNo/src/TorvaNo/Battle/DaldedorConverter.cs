using System;
using System.Collections.Generic;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Data;
using BattleEngine.Data.Loaders;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Unit;
using Godot;
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static partial class DaldedorConverter
{
    /// <summary>
    /// Resolve NumericId fields on a DaldedorInstance from string IDs via DataManager.
    /// Call this before TeamToSources() to ensure all IDs are populated.
    /// </summary>
    public static void ResolveNumericIds(DaldedorInstance instance)
    {
        if (instance.Moves == null) return;
        for (int i = 0; i < instance.Moves.Length; i++)
        {
            var slot = instance.Moves[i];
            if (slot == null || string.IsNullOrEmpty(slot.MoveName))
                continue;

            // A positive ID is taken as already resolved, so calling this again only looks up the
            // slots that still lack one.
            if (slot.NumericMoveId > 0)
                continue;

            // With no DataManager instance, every unresolved move falls through to the error
            // branch and keeps its old ID.
            var data = DataManager.Instance?.GetMove(slot.MoveName);
            if (data != null)
            {
                slot.NumericMoveId = data.NumericId;
            }
            else
            {
                GD.PrintErr($"[Battle] Failed to resolve move '{slot.MoveName}' to numeric ID for {instance.DisplayName}");
            }
        }
    }

    /// <summary>
    /// Convert a full party of DaldedorInstance to DaldedorSource[] for BattleEngine.
    /// Null entries and eggs are skipped.
    /// NOTE: Caller must ensure DataManager has numeric IDs populated before calling.
    /// </summary>
    public static DaldedorSource[] TeamToSources(List<DaldedorInstance> party, DataRegistry registry)
    {
        var sources = new List<DaldedorSource>();
        foreach (var instance in party)
        {
            if (instance == null) continue;
            if (instance.IsEgg) continue;
            // One bad member is logged and dropped instead of aborting the whole team, so the
            // returned array can be shorter than the party and its indices can shift.
            try
            {
                var source = ToSource(instance, registry);
                sources.Add(source);
            }
            catch (Exception ex)
            {
                GD.PrintErr($"[Battle] Failed to convert {instance.DisplayName}: {ex.Message}");
            }
        }
        return sources.ToArray();
    }

    /// <summary>
    /// Write the state of a BattleUnit back to the Godot DaldedorInstance.
    /// </summary>
    public static void SyncBackToInstance(BattleUnit unit, DaldedorInstance instance)
    {
        instance.CurrentHp = (int)unit.GetHP();
        instance.Status = ConvertStatusBack(unit.GetPokeSick());

        // Sync PP via WAZA_GetPP
        if (unit.GetSrcData() != null && instance.Moves != null)
        {
            // The engine exposes four move slots, so a longer Moves array only has its first four
            // synced back.
            for (byte i = 0; i < 4 && i < instance.Moves.Length; i++)
            {
                if (instance.Moves[i] != null)
                {
                    instance.Moves[i].CurrentPp = unit.WAZA_GetPP(i);
                }
            }
        }

        // Sync held item
        var engineItem = unit.GetItem();
        if (engineItem == 0)
            instance.HeldItemId = null;
        else
        {
            // An unknown engine item ID leaves the previous HeldItemId in place rather than
            // clearing it.
            var itemData = DataManager.Instance?.GetItem(engineItem);
            if (itemData != null) instance.HeldItemId = itemData.Id;
        }

        // Sync level and EXP
        var engineLevel = unit.GetLevel();
        var engineExp = unit.GetExp();
        var growthRate = DataManager.Instance?.GetSpecies(instance.SpeciesDexNumber)?.GrowthRate ?? "medium";
        // The engine holds total experience while the instance holds experience within its level.
        // For example, 1000 at the level threshold plus 250 current must equal an engine total of
        // 1250, or the level and stats are rewritten.
        if (engineLevel != instance.Level || (int)engineExp != (DataManager.Instance?.GetExpForLevel(growthRate, instance.Level) ?? 0) + instance.CurrentExp)
        {
            instance.Level = engineLevel;
            // Recalculate CurrentExp as remainder within this level
            var expAtLevel = DataManager.Instance?.GetExpForLevel(growthRate, engineLevel) ?? 0;
            // Total experience minus this level's threshold gives the remainder. For example, 1250
            // - 1000 leaves 250.
            instance.CurrentExp = (int)engineExp - expAtLevel;
            instance.ExpToNextLevel = DataManager.Instance?.GetExpToNextLevel(growthRate, engineLevel) ?? 100;

            // Sanity check — shouldn't be negative or exceed next threshold
            if (instance.CurrentExp < 0) instance.CurrentExp = 0;
            // The value is clamped so the bar never shows more than the amount needed for the next
            // level.
            if (instance.CurrentExp > instance.ExpToNextLevel) instance.CurrentExp = instance.ExpToNextLevel;

            // Also sync stats
            instance.MaxHp = (int)unit.GetMaxHP();
            // Stats are only refreshed inside this branch, so a unit whose level and experience
            // are unchanged keeps its old instance stats.
            instance.Stats.Hp = instance.MaxHp;
            instance.Stats.Attack = unit.GetBaseAttack();
            instance.Stats.Defense = unit.GetBaseDeffence();
            instance.Stats.SpAttack = unit.GetBaseSPAttack();
            instance.Stats.SpDefense = unit.GetBaseSPDeffence();
            instance.Stats.Speed = unit.GetBaseAgility();
        }
    }

    // ── Helpers ──

    static global::BattleEngine.Core.Types.PokeSick ConvertStatus(StatusCondition status)
    {
        return status switch
        {
            StatusCondition.Burn => global::BattleEngine.Core.Types.PokeSick.Burn,
            StatusCondition.Freeze => global::BattleEngine.Core.Types.PokeSick.Freeze,
            StatusCondition.Paralysis => global::BattleEngine.Core.Types.PokeSick.Paralysis,
            StatusCondition.Poison => global::BattleEngine.Core.Types.PokeSick.Poison,
            StatusCondition.BadPoison => global::BattleEngine.Core.Types.PokeSick.Poison,  // Poison is closest
            StatusCondition.Sleep => global::BattleEngine.Core.Types.PokeSick.Sleep,
            _ => global::BattleEngine.Core.Types.PokeSick.None
        };
    }

    /// <summary>
    /// Both Poison and BadPoison go to Poison on the way in, so badly poisoned comes back as plain
    /// Poison.
    /// </summary>
    static StatusCondition ConvertStatusBack(global::BattleEngine.Core.Types.PokeSick sick)
    {
        return sick switch
        {
            global::BattleEngine.Core.Types.PokeSick.Burn => StatusCondition.Burn,
            global::BattleEngine.Core.Types.PokeSick.Freeze => StatusCondition.Freeze,
            global::BattleEngine.Core.Types.PokeSick.Paralysis => StatusCondition.Paralysis,
            global::BattleEngine.Core.Types.PokeSick.Poison => StatusCondition.Poison,
            global::BattleEngine.Core.Types.PokeSick.Sleep => StatusCondition.Sleep,
            _ => StatusCondition.None
        };
    }
}
