/*
 * Describes a fixed power-up for a unit: a reason, five rank increases, an aura colour and
 * strengthen values. Clear resets it to no reason, zero ranks, opaque white and strengthen values
 * of 10, and the two query methods summarise the five ranks.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Daldedor.Unit;

public struct DefaultPowerUpDesc
{
    public DefaultPowerUpReason Reason;
    public byte RankUpAttack, RankUpDefense, RankUpSpAttack, RankUpSpDefense, RankUpAgility;
    public System.Numerics.Vector4 AuraColor;
    public StrengthenParam Strengthen;

    public void Clear()
    {
        Reason = DefaultPowerUpReason.None;
        RankUpAttack = RankUpDefense = RankUpSpAttack = RankUpSpDefense = RankUpAgility = 0;
        AuraColor = new System.Numerics.Vector4(1f, 1f, 1f, 1f);
        Strengthen.Clear();
    }

    public void CopyFrom(in DefaultPowerUpDesc src)
    {
        Reason = src.Reason;
        RankUpAttack = src.RankUpAttack;
        RankUpDefense = src.RankUpDefense;
        RankUpSpAttack = src.RankUpSpAttack;
        RankUpSpDefense = src.RankUpSpDefense;
        RankUpAgility = src.RankUpAgility;
        AuraColor = src.AuraColor;
        Strengthen.CopyFrom(src.Strengthen);
    }

    public uint GetRankUpParamCount()
    {
        uint count = 0;
        // Counts the ranks above zero, e.g. Attack 2 and Agility 1 with the rest 0 gives 2.
        if (RankUpAttack > 0) count++;
        if (RankUpDefense > 0) count++;
        if (RankUpSpAttack > 0) count++;
        if (RankUpSpDefense > 0) count++;
        if (RankUpAgility > 0) count++;
        return count;
    }

    public byte GetMaxRankUpValue()
    {
        // Starting from 0 means all-zero ranks yield 0.
        byte max = 0;
        if (max < RankUpAttack) max = RankUpAttack;
        if (max < RankUpDefense) max = RankUpDefense;
        if (max < RankUpSpAttack) max = RankUpSpAttack;
        if (max < RankUpSpDefense) max = RankUpSpDefense;
        if (max < RankUpAgility) max = RankUpAgility;
        return max;
    }

    public static DefaultPowerUpDesc CreateDefault()
    {
        var desc = new DefaultPowerUpDesc();
        desc.Clear();
        return desc;
    }
}
