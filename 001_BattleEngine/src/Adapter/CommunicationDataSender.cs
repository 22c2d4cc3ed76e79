using System.Diagnostics;

namespace BattleEngine.Adapter;

/// <summary>
/// データ送信モジュール
/// </summary>
public abstract class CommunicationDataSender : CommunicationModule
{
    /// <summary>
    /// Holds at most one pending packet. IsSendFinished becomes true only after a subclass calls
    /// RemoveSendData.
    /// </summary>
    private CommunicationData? _sendData;

    protected CommunicationDataSender(CommunicationConnectID connectID) : base(connectID) { }

    /// <summary>
    /// データ送信更新
    /// </summary>
    public abstract void Update();

    /// <summary>
    /// 送信データをセットする
    /// </summary>
    /// <param name="data">送信データ</param>
    public void SetSendData(CommunicationData data)
    {
        // The assert only runs in debug builds. Otherwise a second call replaces the pending
        // packet without warning.
        Debug.Assert(_sendData == null, "CommunicationDataSender: send data already set");
        _sendData = data;
    }

    /// <summary>
    /// データ送信完了したかどうか
    /// trueの時、次の送信データをSetSendDataできる
    /// </summary>
    public bool IsSendFinished() => !HaveSendData();

    /// <summary>
    /// 送信データを取得
    /// </summary>
    protected CommunicationData? GetSendData() => _sendData;

    /// <summary>
    /// 送信データを削除
    /// </summary>
    protected void RemoveSendData() => _sendData = null;

    /// <summary>
    /// データがあるかどうか
    /// </summary>
    protected bool HaveSendData() => _sendData != null;

    /// <summary>
    /// データを送信できるかどうか
    /// 直前のシーケンスで登録された送信データを次シーケンスで送信する場合などがあるため
    /// Updateで処理できるかを判定
    /// </summary>
    protected bool CanSendData() => HaveSendData();
}
