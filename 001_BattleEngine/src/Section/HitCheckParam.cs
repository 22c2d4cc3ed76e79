/*
 * Carries the hit count and message flags for one damaging move; the plural-hit affinity is
 * latched once, so later hits cannot overwrite the one shown for the whole attack.
 */
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// ダメージワザの命中回数と、連続攻撃のときのメッセージの出し方。Event_HitCheckParam が埋める。
/// </summary>
public struct HitCheckParam
{
    /// 攻撃する回数
    public byte CountMax;
    /// 1回ごとに相性メッセージを出すか（連続攻撃はまとめて最後に出す）
    public bool IsAffinityMessageDisplay;
    /// 倒れたメッセージをその場で出すか
    public bool IsDeadMessageDisplay;
    /// 連続攻撃の例外（1回あたりのダメージを 1/4 にする）
    public bool PluralHitExceptionFlag;
    /// 連続攻撃でまとめて出す相性（最初に本体に当たった1回）
    public BattleTypeAffinity PluralHitAffinity;
    /// PluralHitAffinity を記録済みか
    public bool IsPluralHitAffinitySet;

    public bool IsPluralHitException() => PluralHitExceptionFlag;

    /// <summary>連続攻撃でまとめて出す相性を、最初の1回だけ記録する</summary>
    public void SetPluralHitAffinity(BattleTypeAffinity affinity)
    {
        // Because this is a struct, the call only updates the instance it is made on; calling it
        // on a copy leaves the original unset.
        if (IsPluralHitAffinitySet) return;
        PluralHitAffinity = affinity;
        IsPluralHitAffinitySet = true;
    }
}
