/*
 * Answers classification questions about moves, abilities, items and conditions. Move and ability
 * checks forward to flag lookups in WazaDataSystem and TokuseiDataSystem. Item checks compare raw
 * item numbers against ItemNo ranges. Each range test assumes the items in its group have
 * consecutive numbers between the named bounds; the plate check also accepts one extra value
 * outside its range.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// ワザ・特性・道具の分類表。ワザの分類はワザデータのフラグから引く。
/// </summary>
public static class BattleTables
{
    /// <summary>
    /// Each move check below only forwards to the matching WazaDataSystem flag, so reclassifying a
    /// move means changing its data flag, not this table.
    /// </summary>
    public static bool IsBoujinGuardWaza(WazaNo waza) => WazaDataSystem.IsBoujinGuard(waza);
    public static bool IsCombiWaza(WazaNo waza) => WazaDataSystem.IsCombi(waza);
    public static bool IsDelayAttackWaza(WazaNo waza) => WazaDataSystem.IsDelayAttack(waza);
    public static bool IsPressureEffectiveWaza(WazaNo waza) => WazaDataSystem.IsPressureEffective(waza);
    public static bool IsMatchMonomaneFail(WazaNo waza) => WazaDataSystem.IsFailMonomane(waza);
    public static bool IsTikarazukuEffeciveWaza(WazaNo waza) => WazaDataSystem.IsTikarazukuEffecive(waza);
    public static bool IsAgoBoostWaza(WazaNo waza) => WazaDataSystem.IsAgoBoost(waza);
    public static bool IsBoudanWaza(WazaNo waza) => WazaDataSystem.IsBoudan(waza);
    public static bool IsOyakoaiOmitWaza(WazaNo waza) => WazaDataSystem.IsOyakoaiOmit(waza);

    /// <summary>
    /// These three forward to TokuseiDataSystem and return true when the given ability makes the
    /// named copy effect fail.
    /// </summary>
    public static bool CheckNarikiriFailTokusei(TokuseiNo tokusei) => TokuseiDataSystem.IsFailNarikiri(tokusei);
    public static bool CheckTraceFailTokusei(TokuseiNo tokusei) => TokuseiDataSystem.IsFailTrace(tokusei);
    public static bool CheckReceiverFailTokusei(TokuseiNo tokusei) => TokuseiDataSystem.IsFailReceiver(tokusei);

    /// <summary>アルセウスのプレート</summary>
    public static bool IsMatchAruseusPlate(ushort itemId)
    {
        // Inclusive range, plus one separate value outside it.
        return (itemId >= (ushort)ItemNo.HINOTAMAPUREETO && itemId <= (ushort)ItemNo.KOUTETUPUREETO)
            || itemId == (ushort)ItemNo.SEIREIPUREETO;
    }

    /// <summary>シルヴァディのメモリ</summary>
    public static bool IsMatchGuripusu2Chip(ushort itemId)
    {
        return itemId >= (ushort)ItemNo.FAITOMEMORI && itemId <= (ushort)ItemNo.FEARIIMEMORI;
    }

    /// <summary>ゲノセクトのカセット</summary>
    public static bool IsMatchInsectaCasette(ushort itemId)
    {
        return itemId >= (ushort)ItemNo.AKUAKASETTO && itemId <= (ushort)ItemNo.HURIIZUKASETTO;
    }

    /// <summary>メンタルハーブで治る状態（メロメロ・アンコール・いちゃもん・かなしばり・ちょうはつ・かいふくふうじ）</summary>
    public static bool IsMentalSickID(WazaSick sick)
    {
        // Plain equality chain, so a condition not listed here is never treated as curable by this
        // check.
        return sick == WazaSick.Infatuation || sick == WazaSick.Encore || sick == WazaSick.Torment
            || sick == WazaSick.Disable || sick == WazaSick.Taunt || sick == WazaSick.HealBlock;
    }
}
