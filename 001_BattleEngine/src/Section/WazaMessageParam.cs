/*
 * Data for the message shown when a Waza starts: attacker PokeID, Waza and target position, plus
 * flags and positions that track whether the message command was reserved, issued, and where it
 * sits in the queue.
 */
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// ワザを発動する時に表示させるメッセージの設定に必要な情報
/// </summary>
public class WazaMessageParam
{
    public uint AttackerPokeID;                   // 攻撃ポケID
    public WazaNo Waza;                           // ワザ
    public PokePosition TargetPos;                // 対象ポケの居場所
    public bool NeedMsgDisplay;                   // メッセージテーブルを出力するかどうか
    public ushort ReservedPos;                    // メッセージコマンドを予約した際の目的地
    public bool IsReserved;                       // メッセージを予約しているフラグ
    public bool IsDone;                           // メッセージコマンドを発行したかどうか
    public int CommandQueuePos;                   // コマンドを置いた領域への添え字
}
