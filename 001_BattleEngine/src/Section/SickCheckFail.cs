using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Inputs for the check on whether a status condition can be applied. Callers read IsFail before
/// doing anything.
/// </summary>
public class AddSickCheckFailDescription
{
    /// <summary>
    /// わざ使用ユニット
    /// </summary>
    public BattleUnit Attacker;

    /// <summary>
    /// 対象ユニット
    /// </summary>
    public BattleUnit Target;

    /// <summary>
    /// 状態異常指定
    /// </summary>
    public WazaSick Sick = WazaSick.None;

    /// <summary>
    /// 状態異常要因指定
    /// </summary>
    public StatusCause SickCause = StatusCause.Other;

    /// <summary>
    /// 同一の状態異常が来た際の上書き許可指定
    /// </summary>
    public SickOverwriteMode OverWriteMode = SickOverwriteMode.Cant;

    /// <summary>
    /// 失敗時メッセージ
    /// </summary>
    public bool IsFailResultDisplay_ByBasicRules;

    /// <summary>
    /// 失敗時メッセージ：特殊要因
    /// </summary>
    public bool IsFailResultDisplay_BySpecialFactors;

    /// <summary>
    /// 他の効果が表示された?
    /// </summary>
    public bool IsOtherEffectDisplayed;

    /// <summary>
    /// 状態異常コンテ
    /// </summary>
    public SickCont SickCont;

    /// <summary>
    /// WazaSerial
    /// </summary>
    public uint WazaSerial;
}

/// <summary>
/// When IsFail is true, the status condition must not be applied.
/// </summary>
public class AddSickCheckFailResult
{
    /// <summary>
    /// 値が true ならその状態異常は付加せず、処理を終了してください。
    /// </summary>
    public bool IsFail;
}
