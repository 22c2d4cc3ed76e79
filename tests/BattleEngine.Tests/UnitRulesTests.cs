/*
 * Tests a single PokeParam built without a battle from a level 50 Pikachu source with every base
 * stat at 100 and every IV at 31, which gives 175 maximum HP. The tests cover HP bounds, rank
 * limits, status conditions and their turn counters, PP, the substitute, clearing on switch-out
 * and fainting, and a serialization round trip. Each test builds its own unit through MakeUnit, so
 * no state carries over between tests.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using Xunit;

namespace BattleEngine.Tests;

/// <summary>The battle unit's own rules: HP, ranks, status conditions, PP, substitute, faint/out clearing.</summary>
public class UnitRulesTests
{
    /// <summary>
    /// Slot 0 holds Hataku with 35 PP and slot 1 Denziha with 20; the optional sick value goes into
    /// the source so a unit can start with a basic condition.
    /// </summary>
    private static PokeParam MakeUnit(PokeSick sick = PokeSick.None)
    {
        var src = new DaldedorSource { Species = DevNo.Pikachu, Level = 50, Type1 = PokeType.Electric, Type2 = PokeType.Electric, Sick = sick };
        for (int i = 0; i < 6; i++) { src.BaseStats[i] = 100; src.IVs[i] = 31; }
        src.CalcStats();
        src.Moves[0] = WazaNo.Hataku; src.PP[0] = 35; src.MaxPP[0] = 35;
        src.Moves[1] = WazaNo.Denziha; src.PP[1] = 20; src.MaxPP[1] = 20;
        var unit = new PokeParam(null);
        unit.Setup(new SetupParam { UnitSourceParameter = src, PokeID = 1, Desc = PokeDesc.CreateDefault() });
        return unit;
    }

    [Fact]
    public void HpChangesStayWithinZeroAndMax()
    {
        var unit = MakeUnit();
        ushort max = unit.GetMaxHP();
        Assert.Equal(175, max);

        // HpMinus and HpPlus return the amount actually changed: after 100 damage HP is 75, so
        // asking for 500 restores 100.
        Assert.Equal(100, unit.HpMinus(100));
        Assert.False(unit.IsHPFull());
        Assert.Equal(100, unit.HpPlus(500));          // only the missing HP comes back
        Assert.Equal(max, unit.GetHP());

        // At 175 HP, asking for 1000 damage removes and returns 175.
        Assert.Equal(max, unit.HpMinus(1000));        // damage never takes HP below 0
        Assert.Equal(0, unit.GetHP());
        Assert.True(unit.IsDead());
        Assert.False(unit.IsFightEnable());
    }

    [Fact]
    public void RanksStopAtPlusAndMinusSix()
    {
        var unit = MakeUnit();
        ushort attack = unit.GetAttack();

        // RankUp returns the steps applied: from the default 6, +2 reaches 8, and asking for 12
        // more applies only the 4 left before the maximum.
        Assert.Equal(2, unit.RankUp(ValueID.AttackRank, 2));
        Assert.Equal(attack * 2, unit.GetAttack());   // +2 doubles the stat
        Assert.Equal(4, unit.RankUp(ValueID.AttackRank, 12));
        Assert.Equal(0, unit.RankEffectUpLimit(ValueID.AttackRank));
        Assert.False(unit.IsRankEffectValid(ValueID.AttackRank, 1));
        Assert.True(unit.IsRankEffectValid(ValueID.AttackRank, -1));

        // From 6, asking for -9 applies only 6 and reaches the floor of 0.
        Assert.Equal(6, unit.RankDown(ValueID.AgilityRank, 9));
        Assert.Equal(0, unit.RankEffectDownLimit(ValueID.AgilityRank));
        Assert.True(unit.IsRankEffectDowned());

        Assert.True(unit.RankRecover());              // only the lowered rank goes back
        Assert.Equal(BattleUnitDefConstants.RankStatusDefault, unit.GetValue(ValueID.AgilityRank));
        Assert.Equal(BattleUnitDefConstants.RankStatusMax, unit.GetValue(ValueID.AttackRank));
        Assert.Equal(0, unit.RankUp(ValueID.Attack, 1)); // a stat id is not a rank
    }

    [Fact]
    public void SickSetAndCureKeepOneBasicCondition()
    {
        var unit = MakeUnit(PokeSick.Burn);
        Assert.Equal(PokeSick.Burn, unit.GetPokeSick());   // taken over from the source

        // Taunt lasts a limited number of turns while paralysis is permanent, and paralysis as a
        // basic condition is what GetPokeSick reports.
        unit.SetWazaSick(WazaSick.Paralysis, SickCont.MakePermanent(2));
        unit.SetWazaSick(WazaSick.Taunt, SickCont.MakeTurn(2, 2));
        Assert.Equal(PokeSick.Paralysis, unit.GetPokeSick());
        Assert.False(unit.CheckSick(WazaSick.Burn));        // a new basic condition replaces the old one
        Assert.True(unit.CheckSick(WazaSick.Taunt));

        // The first turn check hits without curing and marks the last turn, so the second check
        // cures.
        unit.WazaSick_TurnCheck(WazaSick.Taunt, out bool hit, out _, out bool cured);
        Assert.True(hit);
        Assert.False(cured);
        Assert.True(unit.IsSickLastTurn(WazaSick.Taunt));
        unit.WazaSick_TurnCheck(WazaSick.Taunt, out _, out _, out cured);
        Assert.True(cured);                                 // a turn-limited condition ends on its last turn
        Assert.False(unit.CheckSick(WazaSick.Taunt));

        unit.SetWazaSick(WazaSick.Confusion, SickCont.MakeTurn(2, 2));
        unit.WazaSick_TurnCheck(WazaSick.Confusion, out _, out _, out cured);
        Assert.False(cured);                                // confusion counts on the unit's action instead
        // CheckKonranWakeUp fails once and succeeds on the next call.
        Assert.False(unit.CheckKonranWakeUp());
        Assert.True(unit.CheckKonranWakeUp());

        unit.CurePokeSick();
        Assert.Equal(PokeSick.None, unit.GetPokeSick());
    }

    [Fact]
    public void SickDamageFollowsTheCondition()
    {
        var unit = MakeUnit();
        unit.SetWazaSick(WazaSick.Burn, SickCont.MakePermanent(2));
        // Burn deals 175 / 16 = 10 in integer division.
        Assert.Equal(175u / 16, unit.CalcSickDamage(WazaSick.Burn));
        unit.SetWazaSick(WazaSick.Poison, SickCont.MakeToxic(2));
        Assert.True(unit.CheckMoudoku());
        unit.WazaSick_TurnCheck(WazaSick.Poison, out _, out _, out bool cured);
        // After one turn check toxic deals 175 / 16 = 10, and after the second 350 / 16 = 21.
        Assert.Equal(175u / 16, unit.CalcSickDamage(WazaSick.Poison));
        unit.WazaSick_TurnCheck(WazaSick.Poison, out _, out _, out cured);
        Assert.False(cured);                                // toxic does not run out, it grows
        Assert.Equal(175u * 2 / 16, unit.CalcSickDamage(WazaSick.Poison));
    }

    [Fact]
    public void PpUseStaysWithinZeroAndMax()
    {
        var unit = MakeUnit();
        Assert.Equal(2, unit.WAZA_GetCount());
        Assert.Equal(1, unit.WAZA_SearchIdx(WazaNo.Denziha));
        // A move the unit does not know yields WazaSlotMax rather than a valid index.
        Assert.Equal(BattleUnit.WazaSlotMax, unit.WAZA_SearchIdx(WazaNo.Migawari));

        // Asking for 30 from 20 PP spends and returns only 20; asking for 99 back restores only
        // those 20.
        Assert.Equal(20, unit.WAZA_DecrementPP(1, 30));
        Assert.Equal(0, unit.WAZA_GetPP(1));
        Assert.Equal(0, unit.WAZA_GetPP_ByNumber(WazaNo.Denziha));
        Assert.Equal(20, unit.WAZA_GetPPShort_Org(1));     // a linked slot spends its real PP too
        Assert.Equal(20, unit.WAZA_IncrementPP(1, 99));
        Assert.True(unit.WAZA_IsPPFull(1, true));
    }

    [Fact]
    public void SubstituteTakesDamageUntilItBreaks()
    {
        var unit = MakeUnit();
        // A 40 HP substitute takes 30 and keeps 10, so the call returns false because it is not
        // broken yet.
        unit.MIGAWARI_Create(40);
        ushort damage = 30;
        Assert.False(unit.MIGAWARI_AddDamage(ref damage));
        Assert.Equal(10, unit.MIGAWARI_GetHP());
        damage = 50;
        // With 50 damage against 10 HP it breaks, returns true, and damage is cut to 10 through
        // the ref.
        Assert.True(unit.MIGAWARI_AddDamage(ref damage));
        Assert.Equal(10, damage);                           // the substitute takes only what it had
        Assert.False(unit.MIGAWARI_IsExist());
        Assert.Equal(unit.GetMaxHP(), unit.GetHP());        // the unit itself is untouched
    }

    [Fact]
    public void SwitchOutAndFaintClearTheBattleState()
    {
        var unit = MakeUnit();
        unit.RankUp(ValueID.AttackRank, 2);
        unit.SetWazaSick(WazaSick.Poison, SickCont.MakePermanent(2));
        unit.SetWazaSick(WazaSick.Confusion, SickCont.MakeTurn(2, 3));
        unit.MIGAWARI_Create(40);
        unit.CONTFLAG_Set(ContFlag.SoraWoTobu);
        unit.HpMinus(50);
        unit.ChangeForm(FormNo.Form1);

        // Before this the unit holds rank +2, poison, confusion, a substitute, the SoraWoTobu
        // flag, 50 damage and Form1; afterwards poison and 175 - 50 = 125 HP remain.
        unit.Clear_ForOut();
        Assert.Equal(FormNo.Form0, unit.GetFormNo());       // an unflagged form change reverts
        Assert.Equal(BattleUnitDefConstants.RankStatusDefault, unit.GetValue(ValueID.AttackRank));
        Assert.False(unit.CheckSick(WazaSick.Confusion));
        Assert.False(unit.MIGAWARI_IsExist());
        // IsWazaHide is false once the SoraWoTobu flag is cleared.
        Assert.False(unit.IsWazaHide());
        Assert.Equal(PokeSick.Poison, unit.GetPokeSick()); // the basic condition and HP stay
        Assert.Equal(125, unit.GetHP());

        unit.HpMinus(1000);
        unit.Clear_ForDead();
        Assert.Equal(PokeSick.None, unit.GetPokeSick());   // fainting clears it too
        Assert.True(unit.IsDead());
    }

    [Fact]
    public void SerializedUnitReadsBackTheSameState()
    {
        var unit = MakeUnit();
        unit.HpMinus(20);
        unit.RankDown(ValueID.DefenceRank, 1);
        unit.SetWazaSick(WazaSick.Sleep, SickCont.MakeTurn(2, 3));
        unit.WAZA_DecrementPP(0, 5);

        // Serialize must return exactly the size GetSerializedDataSize reported.
        var data = new byte[unit.GetSerializedDataSize()];
        Assert.Equal(data.Length, unit.Serialize(data));
        // copy starts as a fresh full-HP unit, so each changed value checked below can only come
        // from the bytes.
        var copy = MakeUnit();
        copy.Deserialize(data);

        // 175 - 20 = 155 HP, defense 6 - 1 = 5, and PP 35 - 5 = 30.
        Assert.Equal(155, copy.GetHP());
        Assert.Equal(5, copy.GetValue(ValueID.DefenceRank));
        Assert.Equal(PokeSick.Sleep, copy.GetPokeSick());
        Assert.Equal(30, copy.WAZA_GetPP(0));
        Assert.Equal(unit.GetID(), unit.Clone().GetID());
    }
}
