/*
 * Scales unsigned values by a fixed-point ratio or a percentage, widening to 64 bits so the
 * product cannot overflow before the shift or the division.
 */
using BattleEngine.Core.Math;

namespace BattleEngine.Section;

/// <summary>
/// 倍率計算。固定小数の倍率は小数部が 0.5 を超えたら切り上げる。
/// </summary>
public static class BattleMath
{
    /// <summary>value に固定小数の倍率を掛ける</summary>
    public static uint MulRatio(uint value, Fx32 ratio)
    {
        ulong product = (ulong)value * (ulong)(uint)ratio.Raw;
        ulong dec = product & Fx32.DecMask;
        ulong result = product >> Fx32.Shift;
        // Rounding up happens only when the dropped fraction is strictly above one half, so a
        // fraction of exactly one half is truncated.
        if (dec > (ulong)(Fx32.One.Raw / 2)) result++;
        return (uint)result;
    }

    /// <summary>MulRatio と同じだが、value が 0 でなければ結果は 1 以上</summary>
    public static uint MulRatioOverZero(uint value, Fx32 ratio)
    {
        uint result = MulRatio(value, ratio);
        return (value != 0 && result == 0) ? 1u : result;
    }

    /// <summary>value に百分率を掛ける（切り捨て）</summary>
    public static uint MulRatioInt(uint value, uint percent)
    {
        // Example: 150 at 33 percent gives 4950 / 100 = 49, and the fraction is dropped.
        return (uint)((ulong)value * percent / 100);
    }

    /// <summary>value が min を下回れば min にする</summary>
    public static int Roundup(int value, int min) => value < min ? min : value;
}
