/*
 * Computes the experience and effort points that each party member earns from one defeated unit,
 * then merges them into a caller-held ExpCalcContainer. CalcExp first fills a fresh container
 * through CalcExp_Party. That method runs CalcExp_Poke for each slot: an eligibility check, a base
 * amount, a level adjustment, then a chain of multiplicative bonuses. CalcEffortExp_Party then
 * fills effort values only for slots that already received experience, so the two passes must run
 * in that order. Slot i of the container always corresponds to party member index i.
 */
using System;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Math;
using BattleEngine.Core.Types;
using BattleEngine.MainSystem;
using BattleEngine.Daldedor.Party;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// 経験値計算
/// </summary>
public static class ExpCalculator
{
    /// <summary>
    /// なつき度上昇対象なつき度
    /// </summary>
    private const uint ExpUpNatsuki = 220;

    /// <summary>
    /// アイテム: しあわせタマゴ
    /// </summary>
    private const ushort ItemSiawasetamago = 231;

    /// <summary>
    /// アイテム: きょうせいギプス
    /// </summary>
    private const ushort ItemKyouseigipusu = 215;

    /// <summary>
    /// 経験値計算の呼び出しメイン関数。
    /// </summary>
    /// <param name="result">経験値計算コンポ</param>
    /// <param name="mainModule">メインシステム</param>
    /// <param name="battleEnv">バトル環境</param>
    /// <param name="party">パーティデータ</param>
    /// <param name="deadUnit">経験値取得対象データ</param>
    public static void CalcExp(ExpCalcContainer result, IMainModuleQuery mainModule, BattleEnv.BattleEnv battleEnv, BattleParty party, BattleUnit deadUnit)
    {
        // A fresh container means every slot starts cleared. Fields that CalcExp_Poke writes only
        // conditionally, such as FBonus, therefore carry no leftovers, and the caller's container
        // is changed only by the final Merge.
        ExpCalcContainer tmp_cnt = new();

        CalcExp_Party
        (
            tmp_cnt,
            mainModule, battleEnv, party,
            deadUnit
        );

        // This must follow CalcExp_Party. Effort is computed only for slots whose Exp is already
        // nonzero, so fainted, ineligible or null members get none.
        CalcEffortExp_Party(tmp_cnt, party, deadUnit);

        result.Merge(tmp_cnt);
    }

    /// <summary>
    /// 指定したパーティの経験値を算出する
    /// </summary>
    /// <param name="result">結果格納先</param>
    /// <param name="mainModule">メインシステム</param>
    /// <param name="battleEnv">バトル環境</param>
    /// <param name="party">パーティデータ</param>
    /// <param name="deadUnit">経験値取得対象データ</param>
    private static void CalcExp_Party(
        ExpCalcContainer result,
        IMainModuleQuery mainModule,
        BattleEnv.BattleEnv battleEnv,
        BattleParty party,
        BattleUnit deadUnit)
    {
        // Member indices double as indices into the six-entry Work array, so the member count must
        // not exceed six.
        byte value = party.GetMemberCount();

        for (byte i = 0; i < value; i += 1)
        {
            BattleUnit memberData = party.GetMemberDataConst(i);

            if (memberData != null)
            {
                CalcExp_Poke
                (
                    ref result.Work[i],
                    mainModule, battleEnv,
                    memberData, deadUnit
                );
            }
        }
    }

    /// <summary>
    /// 指定したポケモンの経験値を算出する
    /// </summary>
    /// <param name="work">結果格納先</param>
    /// <param name="mainModule">メインシステム</param>
    /// <param name="battleEnv">バトル環境</param>
    /// <param name="unit">ユーザーが取得する側のポケモンのデータ</param>
    /// <param name="deadUnit">経験値取得対象データ</param>
    private static void CalcExp_Poke(
        ref ExpCalcWork work,
        IMainModuleQuery mainModule,
        BattleEnv.BattleEnv battleEnv,
        BattleUnit unit,
        BattleUnit deadUnit)
    {
        // A fainted member earns nothing, and its slot keeps its cleared values.
        if (unit.IsDead())
            return;

        byte playerClientId = battleEnv.GetBattleEnvUtil().PokeIdToClientId(unit.GetID());

        // The cap is looked up for the receiving unit's client, using the defeated unit's level as
        // input. levelCap below takes the smaller of the cap and that level.
        uint expCap = mainModule.GetExpLevelCap(playerClientId, deadUnit.GetLevel());
        uint giveExp = deadUnit.GetGiveExp();
        uint deadUnit_Lv = deadUnit.GetLevel();
        uint unit_Lv = unit.GetLevel();
        uint unit_Friendship = mainModule.GetPokeFriendship(battleEnv, unit);

        // A member qualifies if it is recorded as having faced the defeated unit, or if it holds
        // item 193. Having faced the unit takes priority and gives the full base amount.
        bool is_IncludeConfrontId = deadUnit.CONFRONT_REC_IsMatch(unit.GetID());
        bool is_ItemGakusyusouti = unit.GetItem() == 193;
        bool is_ItemSiawasetamago = unit.GetItem() == ItemSiawasetamago;
        bool is_EvoCanceled = IsEvoCanceledPoke(unit);
        bool is_MyPoke = unit.IsMyPoke();
        bool is_PlayerKeikenOmamori = mainModule.HasPlayerKeikenOmamori();
        bool is_DiffLanguage = unit.IsDiffLanguage();
        bool have_FromBonus = false;

        // 経験値対象かをチェック
        if (!is_IncludeConfrontId && !is_ItemGakusyusouti)
            return;

        // Example: a defeated unit at level 50 with a cap of 30 gives a levelCap of 30. That value
        // replaces the real level in both the base amount and the level adjustment.
        uint levelCap = deadUnit_Lv < expCap ? deadUnit_Lv : expCap;
        // Example: giveExp 64 and levelCap 10 give 64 * 10 / 5 = 128.
        uint baseExp = CalcBaseExp(giveExp, levelCap, unit_Lv);

        uint expValue;
        bool isGakusyuSouti = false;

        if (is_IncludeConfrontId)
        {
            expValue = baseExp;
        }
        else
        {
            // A member that qualifies only through the item gets half the base, with a floor of 1.
            // IsGakusyuSouti records which path was taken.
            expValue = CalcGakusyusoutiExp(baseExp);
            isGakusyuSouti = true;
        }

        // The value is scaled by ((2*cap+10)/(cap+own+10))^2.5, then 1 is added. Example: own
        // level 10 and cap 10 give a ratio of 1, so 128 becomes 129. Own level 30 and cap 10 give
        // a ratio of about 0.279, so 128 becomes 36.
        expValue = GetexpCalcAdjustLevel(expValue, (ushort)unit_Lv, (ushort)levelCap);

        // 経験値ボーナス補正チェック.
        if (!is_MyPoke)
        {
            // The bonuses apply in this fixed sequence, and each returns an integer. Rounding
            // therefore happens after every step, so changing the order may change the final
            // value.
            expValue = ApplyBonus_Received(expValue, is_DiffLanguage);
            have_FromBonus = true;
        }

        if (is_ItemSiawasetamago)
        {
            expValue = ApplyBonus_Siawasetamago(expValue);
            have_FromBonus = true;
        }

        if (is_EvoCanceled)
        {
            expValue = ApplyBonus_EvoCanceled(expValue);
            have_FromBonus = true;
        }

        if (unit_Friendship >= ExpUpNatsuki)
        {
            expValue = ApplyBonus_Friendship(expValue);
            have_FromBonus = true;
        }

        if (is_PlayerKeikenOmamori)
        {
            expValue = ApplyBonus_KeikenOmamori(expValue);
            have_FromBonus = true;
        }

        // A multiplier of 1 or less leaves the value unchanged. A larger one multiplies the total
        // after all bonuses have been applied.
        int expMultiplier = mainModule.GetExpMultiplier();
        if (expMultiplier > 1)
            expValue *= (uint)expMultiplier;

        work.Exp = expValue;
        work.IsGakusyuSouti = isGakusyuSouti;

        // FBonus is only ever set here, never cleared, so this relies on the slot starting
        // cleared.
        if (have_FromBonus)
            work.FBonus = 1;
    }

    /// <summary>
    /// このポケモンは進化キャンセル済みのポケ？
    /// </summary>
    /// <param name="unit">データ</param>
    /// <returns>trueなら該当、falseなら該当しない。</returns>
    private static bool IsEvoCanceledPoke(BattleUnit unit)
    {
        // Only units that are PokeParam instances can match; any other BattleUnit reports false.
        // The unit's level is passed as the third argument.
        PokeParam pp = unit as PokeParam;
        if (pp != null)
        {
            ushort monsno = (ushort)pp.GetDevNo();
            ushort formno = (ushort)pp.GetFormNo();
            byte odds = pp.GetLevel();

            return BattleCalc.PERSONAL_IsEvoCancelDaldedor(monsno, formno, odds);
        }

        return false;
    }

    /// <summary>
    /// 基礎経験値を計算
    /// (倒したポケモンの経験値量 * レベル / 5、0なら1)
    /// </summary>
    /// <param name="deadUnitExp">倒したポケモンの経験値量</param>
    /// <param name="deadUnitLevel">倒したポケモンのレベル</param>
    /// <param name="pokeLevel">ポケモンのレベル</param>
    /// <returns></returns>
    private static uint CalcBaseExp(uint deadUnitExp, uint deadUnitLevel, uint pokeLevel)
    {
        // Integer division truncates the result. A zero result, for example giveExp 1 with level 4
        // (1 * 4 / 5), is raised to 1, so the base is at least 1.
        uint expValue = deadUnitExp * deadUnitLevel / 5;

        if (expValue == 0)
            expValue = 1;

        return expValue;
    }

    /// <summary>
    /// 学習装置の経験値を求める
    /// </summary>
    /// <param name="baseExp">基礎量計算までの経験値</param>
    /// <returns></returns>
    private static uint CalcGakusyusoutiExp(uint baseExp)
    {
        uint tmp = baseExp / 2;
        // Example: a base of 1 halves to 0 and is raised back to 1, while a base of 129 halves to
        // 64.
        if (tmp < 1) tmp = 1;
        return tmp;
    }

    /// <summary>
    /// 経験値計算に使う、相手と自分のレベルを補正した値を計算
    /// </summary>
    /// <param name="baseExp">基礎量計算までの経験値</param>
    /// <param name="getPokeLv">取得するポケモンのレベル</param>
    /// <param name="deadPokeLv">倒したポケモンのレベル</param>
    /// <returns></returns>
    private static uint GetexpCalcAdjustLevel(uint baseExp, ushort getPokeLv, ushort deadPokeLv)
    {
        float bExp = baseExp;
        float level_1 = getPokeLv;
        float level_2 = deadPokeLv;

        float k1_exp = level_2 * 2.0f + 10;
        float k2_exp = level_2 + level_1 + 10;

        k1_exp = CalcAdjustLevelSub(k1_exp);
        k2_exp = CalcAdjustLevelSub(k2_exp);

        // もらう側のレベルが高いほど、この値が小さくなる
        float thinving_value = k1_exp / k2_exp;
        // Adding 1.0 before the truncating cast makes the result at least 1 for any non-negative
        // product.
        float adjust_value = (bExp * thinving_value) + 1.0f;

        return (uint)adjust_value;
    }

    /// <summary>
    /// 経験値補正値 補正をする前の計算を行う。(値の2.5乗)
    /// </summary>
    /// <param name="fValue">float値</param>
    /// <returns></returns>
    private static float CalcAdjustLevelSub(float fValue)
    {
        // This computes x * x * sqrt(x), which is x to the power 2.5. For x = 30 that is 900 *
        // 5.477, roughly 4930.
        float sqrt_fValue = (float)System.Math.Sqrt(fValue);
        float pw_value = fValue * fValue;

        return pw_value * sqrt_fValue;
    }

    /// <summary>
    /// ポケモンが取得する側で経験値補正を行う。
    /// </summary>
    /// <param name="exp">経験値</param>
    /// <param name="isDiffLanguage">取得する側が海外産?</param>
    /// <returns></returns>
    private static uint ApplyBonus_Received(uint exp, bool isDiffLanguage)
    {
        // A unit not owned by the player gets 1.5 times the value, or 1.7 times when
        // IsDiffLanguage is true.
        Fx32 value = isDiffLanguage
            ? Fx32.FromFloat(1.7f)
            : Fx32.FromFloat(1.5f);
        return BattleMath.MulRatio(exp, value);
    }

    /// <summary>
    /// 対象がしあわせタマゴを持っている場合補正する
    /// </summary>
    /// <param name="exp">経験値</param>
    /// <returns></returns>
    private static uint ApplyBonus_Siawasetamago(uint exp)
    {
        return BattleMath.MulRatio(exp, Fx32.FromFloat(1.5f));
    }

    /// <summary>
    /// 対象が進化キャンセル済みのポケモンの場合補正する
    /// </summary>
    /// <param name="exp">経験値</param>
    /// <returns></returns>
    private static uint ApplyBonus_EvoCanceled(uint exp)
    {
        return BattleMath.MulRatio(exp, Fx32.FromFloat(1.2f));
    }

    /// <summary>
    /// 対象のなつき度が一定以上の場合補正する
    /// </summary>
    /// <param name="exp">経験値</param>
    /// <returns></returns>
    private static uint ApplyBonus_Friendship(uint exp)
    {
        return BattleMath.MulRatio(exp, Fx32.FromFloat(1.2f));
    }

    /// <summary>
    /// プレイヤーがけいけんおまもりを持っているとき補正する
    /// </summary>
    /// <param name="exp">経験値</param>
    /// <returns></returns>
    private static uint ApplyBonus_KeikenOmamori(uint exp)
    {
        return BattleMath.MulRatio(exp, Fx32.FromFloat(1.5f));
    }

    /// <summary>
    /// ポケモン努力値経験値計算処理
    /// </summary>
    /// <param name="resultContainer">結果格納先</param>
    /// <param name="party">パーティデータ</param>
    /// <param name="deadUnit">努力値対象計算用</param>
    private static void CalcEffortExp_Party(ExpCalcContainer resultContainer, BattleParty party, BattleUnit deadUnit)
    {
        byte value = party.GetMemberCount();

        for (byte i = 0; i < value; i += 1)
        {
            // Slots with zero Exp are skipped, so their effort fields stay cleared.
            if (resultContainer.Work[i].Exp != 0)
            {
                BattleUnit memberData = party.GetMemberDataConst(i);

                if (memberData != null)
                {
                    CalcEffortExp_Poke(ref resultContainer.Work[i], memberData, deadUnit);
                }
            }
        }
    }

    /// <summary>
    /// ポケモン努力値経験値計算処理(個別)
    /// </summary>
    /// <param name="work">結果を格納するワーク</param>
    /// <param name="unit">取得する側のポケモンのデータ</param>
    /// <param name="deadUnit">倒したポケモンのデータ</param>
    private static void CalcEffortExp_Poke(ref ExpCalcWork work, BattleUnit unit, BattleUnit deadUnit)
    {
        // 共通処理
        Span<byte> work_Volume = stackalloc byte[6];

        for (int i = 0; i < 6; i += 1)
        {
            // Starts from the defeated unit's effort yield for each stat. The stats are read in
            // table order, which the stores at the end rely on.
            work_Volume[i] = deadUnit.GetGiveEffort(EffortRelationTable[i].Item1);
        }

        // [きょうせいギプス] なら 2倍 (6項目)
        ushort fromItemNo = unit.GetItem();

        // This doubling happens before the item addition, so the flat item amount is not doubled
        // by this step.
        if (fromItemNo == ItemKyouseigipusu)
        {
            for (int i = 0; i < 6; i += 1)
            {
                // work_Volume holds bytes, so each product is kept modulo 256.
                work_Volume[i] *= 2;
            }
        }

        // [~~~パワー] という持ち物に該当した場合の補正
        for (int i = 0; i < 6; i += 1)
        {
            if (fromItemNo == EffortRelationTable[i].Item2)
            {
                // Only the row whose item matches the held item gets a flat addition, read from
                // that item's Attack parameter. The table's items are distinct, so at most one
                // stat receives it.
                work_Volume[i] += (byte)ItemDataSystem.GetParam(EffortRelationTable[i].Item2, ItemParamId.Attack);
            }
        }

        // [ポケルス] なら 2倍 (6項目)
        if (unit.HavePokerus())
        {
            for (int i = 0; i < 6; i += 1)
            {
                // Applied last, so it doubles both the yield and any item addition. Example: a
                // yield of 1 with an item adding p becomes (1 + p) * 2.
                work_Volume[i] *= 2;
            }
        }

        // 格納
        work.Hp = work_Volume[0];
        // Indices 0 to 5 follow EffortRelationTable's order: Hp, Pow, Def, Agi, Sp_Pow, Sp_Def.
        work.Pow = work_Volume[1];
        work.Def = work_Volume[2];
        work.Agi = work_Volume[3];
        work.SpPow = work_Volume[4];
        work.SpDef = work_Volume[5];
    }

    /// <summary>
    /// Pairs each stat with the held item that adds to its effort. Row order fixes which
    /// work_Volume index maps to which stat, so reordering rows requires changing the stores above
    /// to match.
    /// </summary>
    private static readonly (StatId, ushort)[] EffortRelationTable =
    {
        (StatId.Hp, 294),
        (StatId.Pow, 289),
        (StatId.Def, 290),
        (StatId.Agi, 293),
        (StatId.Sp_Pow, 291),
        (StatId.Sp_Def, 292),
    };
}
