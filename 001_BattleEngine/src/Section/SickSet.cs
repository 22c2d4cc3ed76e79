using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;

namespace BattleEngine.Section;

/// <summary>
/// Request to give a status condition. By default it cannot overwrite an existing one, shows its
/// effect and skips fainted targets.
/// </summary>
public class AddSickDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// 対象ポケモンID
    /// </summary>
    public byte TargetPokeID = 0;

    /// <summary>
    /// 状態異常ID
    /// </summary>
    public WazaSick SickID = WazaSick.None;

    /// <summary>
    /// 状態異常生成要因
    /// </summary>
    public StatusCause SickCause = StatusCause.Other;

    /// <summary>
    /// 状態異常コンテ
    /// </summary>
    public SickCont SickCont;

    /// <summary>
    /// 上書きモード
    /// </summary>
    public SickOverwriteMode OverWriteMode = SickOverwriteMode.Cant;

    /// <summary>
    /// 失敗時の表示モード
    /// </summary>
    public bool IsFailResultDisplay;

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;

    /// <summary>
    /// エフェクト表示を行うか?
    /// </summary>
    public bool IsEffectDisplay = true;

    /// <summary>
    /// デフォルトメッセージを使用することを抑制するか?
    /// </summary>
    public bool IsStandardMessageDisable;

    /// <summary>
    /// 特殊メッセージ内容。
    /// </summary>
    public StrParam SpecialMessage = new();

    /// <summary>
    /// アイテム反応処理を抑制するか?
    /// </summary>
    public bool IsItemReactionDisable;

    /// <summary>
    /// 死亡しているポケモンへ状態異常を設定する事を許可するか
    /// </summary>
    public bool IsEffectiveToDeadPoke;
}

/// <summary>
/// Reports whether the status condition was applied.
/// </summary>
public class AddSickResult
{
    /// <summary>
    /// 状態異常付加成功
    /// </summary>
    public bool IsSucceeded;
}
