/*
 * Treats a condition as a primary status when its numeric value lies in the inclusive PokeSick
 * range, so both enums must share those numbers.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

public static class BattleTypeUtility
{
    /// <summary>ポケモン系の状態異常（まひ・ねむり・こおり・やけど・どく）か</summary>
    public static bool IsPokeSick(WazaSick sick)
    {
        ushort v = (ushort)sick;
        return v >= (ushort)PokeSick.Paralysis && v <= (ushort)PokeSick.Poison;
    }
}
