/*
 * Draws every random decision of battle calculation from one BattleRandom, so reseeding through
 * ResetSys replays the same results if calls come in the same order. On top of it sit critical and
 * multi-hit rolls, and type-affinity lookups that combine up to three defender types. It also sets
 * default durations for conditions and makes automatic target choices. Some methods draw a random
 * value even when the result ignores it, which matters for keeping that order.
 */
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Event;
using BattleEngine.MainSystem;

namespace BattleEngine.Section;

/// <summary>
/// バトル中の乱数判定と相性・状態の既定値の計算。乱数は MainModule と共有する BattleRandom から引く。
/// </summary>
public class BattleCalc : IBattleCalc
{
    /// <summary>急所ランクごとの分母（ランク3以上は必ず急所）</summary>
    private static readonly uint[] CriticalTable = { 24, 8, 2, 1 };

    private readonly BattleRandom _random;

    public BattleCalc(BattleRandom random)
    {
        _random = random;
    }

    /// <summary>乱数の種を入れ直す（同じ種なら同じバトルになる）</summary>
    public void ResetSys(ulong randSeed)
    {
        _random.Initialize(randSeed);
    }

    /// <summary>0 以上 range 未満の乱数</summary>
    public uint GetRand(uint range) => (uint)_random.GetValue(range);

    /// <summary>per パーセントで true</summary>
    public bool IsOccurPer(uint per) => GetRand(100) < per;

    /// <summary>急所判定。ratio は当たりの数（通常 1）</summary>
    public bool CheckCritical(byte rank, int ratio)
    {
        // CriticalTable.Length − 1 is 3, so rank 3 and above always crits. Otherwise the chance is
        // hits / table[rank]: rank 0 with ratio 1 is 1 in 24, rank 1 is 1 in 8, and rank 2 is 1 in
        // 2. A ratio below 1 counts as 1.
        if (rank >= CriticalTable.Length - 1) return true;
        uint hits = (uint)(ratio < 1 ? 1 : ratio);
        return GetRand(CriticalTable[rank]) < hits;
    }

    /// <summary>2～5回攻撃の回数（2回・3回が各35%、4回・5回が各15%）。最大が5でなければその回数</summary>
    public byte HitCountStd(byte numHitMax)
    {
        // Anything but 5 is a fixed hit count and is returned without a draw. For 5, p in 0–34
        // gives 2, 35–69 gives 3, 70–84 gives 4 and 85–99 gives 5.
        if (numHitMax != 5) return numHitMax;
        uint p = GetRand(100);
        if (p < 35) return 2;
        if (p < 70) return 3;
        if (p < 85) return 4;
        return 5;
    }

    // ---- タイプ相性 ----

    public BattleTypeAffinity TypeAff(PokeType wazaType, PokeType pokeType)
    {
        // A Null type on either side counts as neutral without a table lookup.
        if (wazaType == PokeType.Null || pokeType == PokeType.Null) return BattleTypeAffinity.Times1;
        return TypeAffinityTable.CalcAffinity(wazaType, pokeType);
    }

    public BattleTypeAffinity TypeAffMul(BattleTypeAffinity aff1, BattleTypeAffinity aff2)
    {
        return TypeAffinityTable.MulAffinity(aff1, aff2);
    }

    /// <summary>2タイプ（＋追加タイプ）への相性を掛け合わせる</summary>
    public BattleTypeAffinity TypeAffPair(PokeType wazaType, PokeTypePair pokeType)
    {
        BattleTypeAffinity aff = TypeAff(wazaType, pokeType.Type1);
        // A mono-type Pokémon stores the same type twice, and this check stops it from being
        // multiplied in twice. TypeEx is added only when it is set and differs from both.
        if (pokeType.Type2 != pokeType.Type1)
            aff = TypeAffMul(aff, TypeAff(wazaType, pokeType.Type2));
        if (pokeType.TypeEx != PokeType.Null && pokeType.TypeEx != pokeType.Type1 && pokeType.TypeEx != pokeType.Type2)
            aff = TypeAffMul(aff, TypeAff(wazaType, pokeType.TypeEx));
        return aff;
    }

    public static BattleTypeAffinityAbout TypeAffAbout(BattleTypeAffinity aff)
    {
        // Times0 is tested first because it also compares below Times1.
        if (aff == BattleTypeAffinity.Times0) return BattleTypeAffinityAbout.None;
        if (aff < BattleTypeAffinity.Times1) return BattleTypeAffinityAbout.Disadvantage;
        if (aff > BattleTypeAffinity.Times1) return BattleTypeAffinityAbout.Advantage;
        return BattleTypeAffinityAbout.Normal;
    }

    /// <summary>atkType のワザを半減以下にするタイプを outArray に書き、その数を返す</summary>
    public uint GetResistTypes(PokeType atkType, PokeType[] outArray)
    {
        uint count = 0;
        for (byte t = 0; t < (byte)PokeType.Null; t++)
        {
            // Immune types (Times0) count as resisting too. Once outArray is full, further types
            // are skipped, so the return value never exceeds its length.
            if (TypeAff(atkType, (PokeType)t) < BattleTypeAffinity.Times1 && count < outArray.Length)
                outArray[count++] = (PokeType)t;
        }
        return count;
    }

    public static bool IsShineWeather(BattleWeather weather) =>
        weather == BattleWeather.Sunny || weather == BattleWeather.HarshSunlight;

    public static bool IsRainWeather(BattleWeather weather) =>
        weather == BattleWeather.Rain || weather == BattleWeather.HeavyRain;

    // ---- 状態の継続 ----

    /// <summary>ポケモン系状態異常の既定の継続（ねむりは 2～4 ターン、ほかは治るまで）</summary>
    public SickCont MakeDefaultPokeSickCont(PokeSick sick, BattleUnit attacker)
    {
        // Without an attacker, the cause is recorded as PokeIdInvalid.
        uint causeId = attacker != null ? (uint)attacker.GetID() : SickCont.PokeIdInvalid;
        switch (sick)
        {
            case PokeSick.None:
                return SickCont.MakeNull();
            case PokeSick.Sleep:
                // GetRand(3) is 0–2, so sleep lasts 2, 3 or 4 turns.
                return SickCont.MakeTurn(causeId, (byte)(2 + GetRand(3)));
            default:
                return SickCont.MakePermanent(causeId);
        }
    }

    /// <summary>ワザ系状態の既定の継続（こんらんは 2～5 ターン、メロメロは相手に依存、あくびは 2 ターン）</summary>
    public SickCont MakeDefaultWazaSickCont(WazaSick sick, BattleUnit attacker)
    {
        // Waza-sick values that are also Pokémon conditions are converted and handled by
        // MakeDefaultPokeSickCont.
        if (BattleTypeUtility.IsPokeSick(sick))
            return MakeDefaultPokeSickCont((PokeSick)(ushort)sick, attacker);

        uint causeId = attacker != null ? (uint)attacker.GetID() : SickCont.PokeIdInvalid;
        switch (sick)
        {
            case WazaSick.Confusion:
                // GetRand(4) is 0–3, giving 2–5 turns of confusion.
                return SickCont.MakeTurn(causeId, (byte)(2 + GetRand(4)));
            case WazaSick.Infatuation:
                // The attacker is stored both as cause and as the Pokémon the condition is tied
                // to.
                return SickCont.MakePoke(causeId, causeId);
            case WazaSick.Yawn:
                return SickCont.MakeTurn(causeId, 2);
            default:
                return SickCont.MakePermanent(causeId);
        }
    }

    /// <summary>ワザデータの継続指定を実際の継続に直す（ターン数は最小～最大から乱数で決める）</summary>
    public SickCont WazaSickContToBppSickCont(SickContParam wazaSickCont, BattleUnit attacker)
    {
        uint causeId = attacker != null ? (uint)attacker.GetID() : SickCont.PokeIdInvalid;
        byte turnMin = wazaSickCont.TurnMin;
        // A max below min is raised to min, so the range is never empty.
        byte turnMax = wazaSickCont.TurnMax < turnMin ? turnMin : wazaSickCont.TurnMax;
        // Drawn before the type is checked, so Permanent, Poke and unknown types still use up one
        // random value. Example: min 2 and max 5 give 2 + GetRand(4), that is 2–5 turns.
        byte turns = (byte)(turnMin + GetRand((uint)(turnMax - turnMin + 1)));
        return wazaSickCont.Type switch
        {
            SickContType.Permanent => SickCont.MakePermanent(causeId),
            SickContType.Turn => SickCont.MakeTurn(causeId, turns),
            SickContType.Poke => SickCont.MakePoke(causeId, causeId),
            SickContType.PokeTurn => SickCont.MakePokeTurn(causeId, causeId, turns),
            _ => SickCont.MakeNull(),
        };
    }

    /// <summary>のろいの対象：ゴーストタイプなら相手、ほかは自分</summary>
    public static WazaTarget GetNoroiTargetType(BattleUnit attacker)
    {
        // A null attacker falls back to Self.
        return attacker != null && attacker.IsMatchType(PokeType.Ghost) ? WazaTarget.OpponentSelect : WazaTarget.Self;
    }

    /// <summary>進化キャンセル済みのポケモンか（個人データの進化条件から）</summary>
    public static bool PERSONAL_IsEvoCancelDaldedor(ushort monsno, ushort formno, byte level)
    {
        return PersonalDataSystem.IsEvoCancelDaldedor(monsno, formno, level);
    }

    /// <summary>
    /// 対象を選ぶワザの対象位置を自動で決める。相手1体を選ぶワザは生きている相手からランダム、
    /// 味方を選ぶワザは隣の味方、自分か味方を選ぶワザは自分。範囲・場のワザは Null。
    /// </summary>
    public PokePosition DecideWazaTargetAuto(IMainModuleQuery mainModule, BattleEnv.BattleEnv battleEnv, BattleUnit unit, WazaNo waza)
    {
        BattleEnvUtil util = battleEnv.GetBattleEnvUtil();
        PokePosition myPos = battleEnv.GetPosPoke().GetPokeExistPos(unit.GetID());
        // A unit not standing on the field gets no target.
        if (myPos == PokePosition.Null) return PokePosition.Null;

        switch (WazaDataSystem.GetWazaTarget(waza))
        {
            case WazaTarget.OpponentSelect:
            case WazaTarget.EnemySelect:
            case WazaTarget.RandomEnemy:
            case WazaTarget.OnlyOpponent:
            {
                // Room for two candidates; each living opponent at a front index is added in index
                // order.
                var candidates = new PokePosition[2];
                int count = 0;
                int opponentNum = util.GetOpponentFrontPosNum(util.PokeIdToClientId(unit.GetID()));
                for (byte i = 0; i < opponentNum; i++)
                {
                    PokePosition pos = util.GetOpponentPokePos(myPos, i);
                    if (pos == PokePosition.Null) continue;
                    byte pokeId = battleEnv.GetPosPoke().GetExistPokeId(pos);
                    var target = pokeId != 0 ? battleEnv.GetPokeCon().GetUnitParam(pokeId) : null;
                    if (target != null && !target.IsDead()) candidates[count++] = pos;
                }
                // With no living opponent it still returns the opposing position at index 0. A
                // single candidate is returned without a draw, and several are chosen uniformly by
                // GetRand.
                if (count == 0) return util.GetOpponentPokePos(myPos, 0);
                return candidates[count == 1 ? 0 : (int)GetRand((uint)count)];
            }
            case WazaTarget.AllySelect:
                // Index 1 of the friend positions is taken as the adjacent ally.
                return util.GetFriendPokePos(myPos, 1);
            case WazaTarget.AllyOrSelfSelect:
            case WazaTarget.Self:
                return myPos;
            default:
                return PokePosition.Null;
        }
    }
}
