using BattleEngine.Action;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Request for damage outside a move. The extra effect plays only when ExEffectPlayMode is changed
/// from Disable.
/// </summary>
public class FromEventDamageDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// ターゲットポケモンID
    /// </summary>
    public byte TargetPokeID = 0;

    /// <summary>
    /// ダメージ量
    /// </summary>
    public ushort Damage;

    /// <summary>
    /// ダメージ要因
    /// </summary>
    public DamageCause DamageCause = DamageCause.Other;

    /// <summary>
    /// ダメージ要因ポケモンID
    /// </summary>
    public byte DamageCausePokeID = 0;

    /// <summary>
    /// 成功時メッセージ
    /// </summary>
    public StrParam SuccessMessage = new();

    /// <summary>
    /// 追加する演出エフェクトID
    /// </summary>
    public ushort ExEffectNo;

    /// <summary>
    /// 追加する演出エフェクトの再生方法
    /// </summary>
    public EffectPlayMode ExEffectPlayMode = EffectPlayMode.Disable;

    /// <summary>
    /// 追加する演出エフェクトの演出座標：始点
    /// </summary>
    public PokePosition ExEffectPos_From = PokePosition.Null;

    /// <summary>
    /// 追加する演出エフェクトの演出座標：終点
    /// </summary>
    public PokePosition ExEffectPos_To = PokePosition.Null;

    /// <summary>
    /// 体力計算に『みがわり』を配慮するか
    /// </summary>
    public bool CanHidePokeAvoid;

    /// <summary>
    /// ひんし時の汎用処理を無効にする
    /// </summary>
    public bool DisableDeadProcess;

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;
}

/// <summary>
/// Reports whether the damage was applied.
/// </summary>
public class FromEventDamageResult
{
    /// <summary>
    /// 原因が成功したか
    /// </summary>
    public bool IsSucceeded;
}
