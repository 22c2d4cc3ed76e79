/*
 * In-process transport: a factory that pre-builds one linked sender and receiver for every route
 * and client, plus modules that pass data by reference with no serialization. Because a given
 * connection ID always returns the same objects, server and client sets built with mirrored routes
 * share one pipe.
 */
namespace BattleEngine.Adapter;

/// <summary>
/// ローカル通信モジュールファクトリ
/// </summary>
public sealed class LocalCommunicationModuleFactory : CommunicationModuleFactory
{
    /// <summary>
    /// Bounds of the module grid; a connection ID outside them makes CreateSender or CreateReceiver
    /// throw IndexOutOfRangeException.
    /// </summary>
    private static readonly int RouteCount = 3;
    private static readonly int ClientCount = 5;

    private readonly LocalCommunicationDataSender?[,] _senders =
        new LocalCommunicationDataSender?[RouteCount, ClientCount];
    private readonly LocalCommunicationDataReceiver?[,] _receivers =
        new LocalCommunicationDataReceiver?[RouteCount, ClientCount];

    public LocalCommunicationModuleFactory()
    {
        CreateAllModules();
    }

    public override CommunicationDataSender? CreateSender(CommunicationConnectID connectID)
    {
        // Returns the pre-built module rather than a new one, and the battle ID in connectID plays
        // no part in the lookup.
        return _senders[(int)connectID.RouteID, (int)connectID.ClientID];
    }

    public override CommunicationDataReceiver? CreateReceiver(CommunicationConnectID connectID)
    {
        return _receivers[(int)connectID.RouteID, (int)connectID.ClientID];
    }

    private void CreateAllModules()
    {
        for (int route = 0; route < RouteCount; route++)
        {
            for (int client = 0; client < ClientCount; client++)
            {
                CreateModule((CommunicationRouteID)route, (byte)client);
            }
        }
    }

    private void CreateModule(CommunicationRouteID routeID, byte clientID)
    {
        var connectID = new CommunicationConnectID(0, routeID, clientID);
        var sender = new LocalCommunicationDataSender(connectID);
        var receiver = new LocalCommunicationDataReceiver(connectID);
        // Linking here means whatever this sender sends goes straight to this receiver.
        sender.AttachReceiver(receiver);
        _senders[(int)routeID, (int)clientID] = sender;
        _receivers[(int)routeID, (int)clientID] = receiver;
    }
}

/// <summary>
/// ローカル通信用データ受信
/// </summary>
public sealed class LocalCommunicationDataReceiver : CommunicationDataReceiver
{
    public LocalCommunicationDataReceiver(CommunicationConnectID connectID) : base(connectID) { }

    /// <summary>
    /// There is nothing to poll, because data arrives when the paired sender's Update runs.
    /// </summary>
    public override void Update() { }

    public void SetReceivedDataDirect(CommunicationData data)
    {
        SetReceivedData(data);
    }
}

/// <summary>
/// ローカル通信用データ送信
/// </summary>
public sealed class LocalCommunicationDataSender : CommunicationDataSender
{
    private LocalCommunicationDataReceiver? _receiver;

    public LocalCommunicationDataSender(CommunicationConnectID connectID) : base(connectID) { }

    public void AttachReceiver(LocalCommunicationDataReceiver receiver) { _receiver = receiver; }

    public override void Update()
    {
        // Delivers only while the receiver slot is empty, so one item is held at a time; clearing
        // the send slot afterwards lets the next SetSendData go through.
        if (CanSendData() && _receiver != null && !_receiver.IsReceived())
        {
            _receiver.SetReceivedDataDirect(GetSendData()!);
            RemoveSendData();
        }
    }
}
