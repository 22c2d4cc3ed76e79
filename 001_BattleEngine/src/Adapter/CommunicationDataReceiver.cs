namespace BattleEngine.Adapter;

/// <summary>
/// データ受信モジュール
/// </summary>
public abstract class CommunicationDataReceiver : CommunicationModule
{
    /// <summary>
    /// Holds at most one packet. SetReceivedData replaces it without checking, so subclasses check
    /// CanReceive first. Consumers call RemoveReceivedData to free the slot.
    /// </summary>
    private CommunicationData? _receivedData;

    protected CommunicationDataReceiver(CommunicationConnectID connectID) : base(connectID) { }

    /// <summary>
    /// データ受信更新
    /// </summary>
    public abstract void Update();

    /// <summary>
    /// データを受信済みかどうか
    /// </summary>
    public bool IsReceived() => _receivedData != null;

    /// <summary>
    /// 受信したデータを取得する
    /// </summary>
    public CommunicationData? GetReceivedData() => _receivedData;

    /// <summary>
    /// 受信データを削除
    /// </summary>
    public void RemoveReceivedData() => _receivedData = null;

    /// <summary>
    /// 受信データをセット
    /// </summary>
    protected void SetReceivedData(CommunicationData data) => _receivedData = data;

    /// <summary>
    /// データを受信済みかどうか
    /// </summary>
    protected bool HaveReceivedData() => _receivedData != null;

    /// <summary>
    /// データを受信可能かどうか
    /// </summary>
    protected bool CanReceive() => !HaveReceivedData();
}
