/*
 * Input for a Tokusei change event: user and target PokeIDs, the new TokuseiID, the cause and a
 * success message, plus flags for same-Tokusei handling, skipping member-in events and window
 * display.
 */
using BattleEngine.Core.Types;
using BattleEngine.Action;
using BattleEngine.Event;

namespace BattleEngine.Section;

public class FromEventChangeTokuseiDescription
{
    /// <summary>同じとくせいになる場合も有効に処理するか</summary>
    public bool IsEffectiveToSameTokusei;
    /// <summary>乱入してきたポケモンにとくせいウィンドウイベントを呼ばない</summary>
    public bool IsSkipMemberInEvent;
    /// <summary>とくせいウィンドウを表示するか</summary>
    public bool IsDisplayTokuseiWindow;
    public byte UserPokeID = 0;
    public byte TargetPokeID = 0;
    public TokuseiNo TokuseiID = TokuseiNo.Null;
    public AbilityChangeCause Cause = AbilityChangeCause.Other;
    public StrParam SuccessMessage = new();
}
