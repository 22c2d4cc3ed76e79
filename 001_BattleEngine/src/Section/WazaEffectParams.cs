/*
 * Holds the display settings for one move effect. The constructor and Clear reset every field to
 * Null, 0 or false. Setup fills the attacker and target positions, and SetEnable marks the effect
 * to be shown. Snapshot returns a separate copy, so the working instance can be cleared or
 * refilled without changing it.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Recorder;

namespace BattleEngine.Section;

/// <summary>
/// ワザ演出のパラメータ：出すかどうか、攻撃側と対象の位置、演出番号、連続ヒットの何回目か。
/// </summary>
public class WazaEffectParams
{
    /// <summary>
    /// Private, so only SetEnable turns it on, and only Clear or CopyFrom change it otherwise.
    /// </summary>
    private bool _isEnable;

    /// 演出に使うワザ
    public WazaNo EffectWazaNo;
    /// 攻撃側の位置
    public PokePosition AttackerPos;
    /// 対象の位置（複数対象なら Null）
    public PokePosition TargetPos;
    /// 出す演出の番号
    public ushort EffectIndex;
    /// 連続ヒットの何回目か
    public byte PluralHitIndex;
    /// 演出コマンドを出し終えたか
    public bool IsDone;
    /// 演出中に衝撃（Gショック）が起きたか
    public bool IsGShockOccur;

    public WazaEffectParams()
    {
        // Each new instance starts from the same values that Clear sets.
        Clear();
    }

    public void Clear()
    {
        _isEnable = false;
        EffectWazaNo = WazaNo.Null;
        AttackerPos = PokePosition.Null;
        TargetPos = PokePosition.Null;
        EffectIndex = 0;
        PluralHitIndex = 0;
        IsDone = false;
        IsGShockOccur = false;
    }

    /// <summary>攻撃側と対象から位置を決める（対象が1体のときだけ対象位置を入れる）</summary>
    public void Setup(BattleUnit attacker, PokeSet targets, PosPoke posPoke)
    {
        // A null attacker leaves AttackerPos as Null.
        AttackerPos = attacker != null ? posPoke.GetPokeExistPos(attacker.GetID()) : PokePosition.Null;
        TargetPos = PokePosition.Null;
        // With zero targets, or more than one, TargetPos stays Null.
        if (targets != null && targets.GetCount() == 1)
        {
            var target = targets.Get(0);
            TargetPos = posPoke.GetPokeExistPos(target.GetID());
            // A target no longer on the field falls back to its last position, so the effect still
            // has a place to aim at.
            if (TargetPos == PokePosition.Null) TargetPos = posPoke.GetPokeLastPos(target.GetID());
        }
    }

    public void ChangeAttackerPos(PokePosition pos) => AttackerPos = pos;

    public void SetEffectIndex(ushort index) => EffectIndex = index;

    public void SetEnable() => _isEnable = true;

    public bool GetIsEnable() => _isEnable;

    public WazaEffectParams Snapshot()
    {
        // A new instance is returned, so later calls to Clear or Setup, or field writes on this
        // object, leave the snapshot as it was.
        var copy = new WazaEffectParams();
        copy.CopyFrom(this);
        return copy;
    }

    public void CopyFrom(WazaEffectParams src)
    {
        // The private flag can be copied too, because both objects are of the same class.
        _isEnable = src._isEnable;
        EffectWazaNo = src.EffectWazaNo;
        AttackerPos = src.AttackerPos;
        TargetPos = src.TargetPos;
        EffectIndex = src.EffectIndex;
        PluralHitIndex = src.PluralHitIndex;
        IsDone = src.IsDone;
        IsGShockOccur = src.IsGShockOccur;
    }
}
