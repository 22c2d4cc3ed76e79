using System;
using BattleEngine.Core.Types;
using BattleEngine.Data.Loaders;
using BattleEngine.Daldedor;
using TorvaNo.Data;

namespace TorvaNo.Battle;

public static partial class DaldedorConverter
{
    /// <summary>
    /// One game creature as an engine source: species (dex number), level, nature, ability, held
    /// item and moves (national numbers), its IVs/EVs, HP, status and PP. Experience is the total
    /// on the species' growth curve, and the engine levels up on that same curve, which is what
    /// SyncBackToInstance compares against.
    /// </summary>
    public static DaldedorSource ToSource(DaldedorInstance instance, DataRegistry registry)
    {
        var moves = new WazaNo[4];
        for (int i = 0; i < 4 && i < instance.Moves.Length; i++)
            moves[i] = (WazaNo)(instance.Moves[i]?.NumericMoveId ?? 0);

        var dm = DataManager.Instance;
        var source = DaldedorSource.Create(registry, (DevNo)instance.SpeciesDexNumber, (byte)instance.Level, moves,
            (Seikaku)instance.Nature, (TokuseiNo)dm.ResolveAbilityId(instance.AbilityName),
            (ushort)dm.ResolveItemId(instance.HeldItemId));

        int[] ivs = { instance.IVs.Hp, instance.IVs.Attack, instance.IVs.Defense, instance.IVs.SpAttack, instance.IVs.SpDefense, instance.IVs.Speed };
        int[] evs = { instance.EVs.Hp, instance.EVs.Attack, instance.EVs.Defense, instance.EVs.SpAttack, instance.EVs.SpDefense, instance.EVs.Speed };
        for (int i = 0; i < 6; i++)
        {
            source.IVs[i] = (uint)ivs[i];
            source.EVs[i] = (uint)evs[i];
        }
        source.CalcStats();
        source.CurrentHp = (uint)Math.Clamp(instance.CurrentHp, 0, (int)source.MaxHp);
        source.Sick = ConvertStatus(instance.Status);

        for (int i = 0; i < 4 && i < instance.Moves.Length; i++)
        {
            var slot = instance.Moves[i];
            if (slot == null || moves[i] == 0) continue;
            source.MaxPP[i] = (byte)slot.MaxPp;
            source.PP[i] = (byte)Math.Clamp(slot.CurrentPp, 0, slot.MaxPp);
        }

        string growthRate = dm.GetSpecies(instance.SpeciesDexNumber)?.GrowthRate ?? "medium";
        source.MinExpOverride = level => (uint)dm.GetExpForLevel(growthRate, level);
        source.Experience = (uint)(dm.GetExpForLevel(growthRate, instance.Level) + instance.CurrentExp);
        source.NickName = instance.DisplayName;
        source.Gender = instance.Gender switch { 0 => Sex.Male, 1 => Sex.Female, _ => Sex.Unknown };
        source.Friendship = (uint)instance.Happiness;
        return source;
    }
}
