/*
 * Per-action state bundle: three parameter objects created once and held by readonly reference,
 * plus three flags. Clear resets the flags and parts of each parameter object so one instance can
 * be reused for the next action.
 */
using BattleEngine.Event;

namespace BattleEngine.Section;

/// <summary>
/// アクションユニットの中で引き渡して良い情報
/// </summary>
public class ActionSharedData
{
    public readonly WazaMessageParam WazaMessageParam = new();   // 技発動メッセージ用の各種ID
    public readonly WazaEffectParams WazaEffectParams = new();   // 演出パラメータ
    public readonly WazaRobParam MagicCoatParam = new();       // 技を奪うためのパラメータ
    public bool IsWazaFailMessageDisplayed = false; // 技が失敗したときのメッセージを表示したならtrue
    public bool IsWazaFailMessageRoundUp = false; // 技が失敗したときのメッセージを付け足し処理中はtrue
    public bool IsInterruptAction = false; // アクションのスキップを行う場合true

    /// <summary>
    /// リセット
    /// </summary>
    public void Clear()
    {
        IsWazaFailMessageDisplayed = false;
        IsWazaFailMessageRoundUp = false;
        IsInterruptAction = false;
        // Only these three message fields are reset; the attacker ID, Waza, target position,
        // ReservedPos and CommandQueuePos keep their previous values.
        WazaMessageParam.IsDone = false;
        WazaMessageParam.IsReserved = false;
        WazaMessageParam.NeedMsgDisplay = false;
        WazaEffectParams.Clear();
        MagicCoatParam.Init();
    }
}
