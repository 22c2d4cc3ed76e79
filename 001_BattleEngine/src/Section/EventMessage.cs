using BattleEngine.Action;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Request to show a message, optionally with the ability window.
/// </summary>
public class FromEventMessageDescription
{
    /// <summary>
    /// ポケモンID
    /// </summary>
    public byte PokeID = 0;

    /// <summary>
    /// メッセージ
    /// </summary>
    public StrParam Message = new();

    /// <summary>
    /// とくせいウィンドウ表示を行うか?
    /// </summary>
    public bool IsDisplayTokuseiWindow;
}

/// <summary>
/// Carries no data.
/// </summary>
public class FromEventMessageResult
{
}

/// <summary>
/// Takes no parameters. It asks for the message window to be closed.
/// </summary>
public class FromEventVanishMessageWindowDescription
{
}

/// <summary>
/// False when no window was open.
/// </summary>
public class FromEventVanishMessageWindowResult
{
    /// <summary>
    /// ウィンドウが開いていて閉じた場合は true を返します。
    /// </summary>
    public bool IsSucceeded;
}

/// <summary>
/// Request to show an effect. ReservedQueuePos matters only when IsQueueReserved is set.
/// </summary>
public class FromEventAddViewEffectDescription
{
    /// <summary>
    /// 表示エフェクトのエフェクト番号
    /// </summary>
    public ushort EffectNo;

    /// <summary>
    /// エフェクトを差した場合に、最後にだすメッセージ
    /// </summary>
    public StrParam AfterMessage = new();

    /// <summary>
    /// 演出座標：始点
    /// </summary>
    public PokePosition Pos_From = PokePosition.Null;

    /// <summary>
    /// 演出座標：終点
    /// </summary>
    public PokePosition Pos_To = PokePosition.Null;

    /// <summary>
    /// 演出座標計算に使用するポケIDを指定する
    /// </summary>
    public byte TargetPokeID = 0;

    /// <summary>
    /// メッセージウィンドウが出ていたら消すかどうか
    /// </summary>
    public bool IsMessageWindowVanish;

    /// <summary>
    /// エフェクトキュー予約するとき、挿入する場所を指定する場所
    /// </summary>
    public ushort ReservedQueuePos;

    /// <summary>
    /// エフェクトキュー予約するか
    /// </summary>
    public bool IsQueueReserved;
}

/// <summary>
/// Carries no data.
/// </summary>
public class FromEventAddViewEffectResult
{
}
