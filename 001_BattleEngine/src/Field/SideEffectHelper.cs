namespace BattleEngine.Field;

public static class SideEffectHelper
{
    /// <summary>
    /// サイド効果割り当て書き込み上限数返却
    /// </summary>
    public static uint GetMaxAddCount(BtlSideEffect sideEffect)
    {
        // Values of 19 and up report a limit of 0 instead of reading past the table.
        return (int)sideEffect < (int)BtlSideEffect.Max ? MaxAddCounts[(int)sideEffect] : 0;
    }

    /// <summary>
    /// Indexed by enum value, so entries must stay in numbered order; only MAKIBISHI, DOKUBISHI and
    /// HOKOROBI allow more than one.
    /// </summary>
    private static readonly uint[] MaxAddCounts =
    {
        1, // BTL_SIDEEFF_REFRECTOR, 0
        1, // BTL_SIDEEFF_HIKARINOKABE, 1
        1, // BTL_SIDEEFF_KAWARAWARI, 2
        1, // BTL_SIDEEFF_OIKAZE, 3
        1, // BTL_SIDEEFF_OMAJINAI, 4
        1, // BTL_SIDEEFF_NEGAIGOTO, 5
        3, // BTL_SIDEEFF_MAKIBISHI, 6
        2, // BTL_SIDEEFF_DOKUBISHI, 7
        1, // BTL_SIDEEFF_STEALTHROCK, 8
        1, // BTL_SIDEEFF_NEGAIAWASE, 9
        1, // BTL_SIDEEFF_WISH, 10
        1, // BTL_SIDEEFF_MAGICCOAT, 11
        1, // BTL_SIDEEFF_OUMUNOTOBARI, 12
        1, // BTL_SIDEEFF_AREAEFFECT_ATTACK, 13
        1, // BTL_SIDEEFF_AREAEFFECT_RECOVER, 14
        3, // BTL_SIDEEFF_HOKOROBI, 15
        1, // BTL_SIDEEFF_TABEWARI, 16
        1, // BTL_SIDEEFF_TOMOENAGE, 17
        1 // BTL_SIDEEFF_MIKADUKINOMAI, 18
    };
}
