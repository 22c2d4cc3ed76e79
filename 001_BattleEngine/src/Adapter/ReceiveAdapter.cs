/*
 * Polls a receiver and collects everything it delivers into an unbounded container, where replies
 * are looked up and removed by request number or data ID.
 */
namespace BattleEngine.Adapter;

/// <summary>
/// 受信アダプター
/// </summary>
public sealed class ReceiveAdapter : BattleAdapter
{
    public struct SetupParam
    {
        public CommunicationDataReceiver? Receiver;
    }

    private CommunicationDataReceiver? _receiver;
    private readonly CommunicationDataContainer _dataContainer;

    public ReceiveAdapter()
    {
        _dataContainer = new CommunicationDataContainer(0);
    }

    public void Setup(SetupParam param)
    {
        _receiver = param.Receiver;
    }

    public override void Update()
    {
        if (_receiver == null) return;

        _receiver.Update();
        // Takes at most one item per call and clears the receiver so it can accept the next one.
        if (_receiver.IsReceived())
        {
            var receivedData = _receiver.GetReceivedData()!;
            _receiver.RemoveReceivedData();

            _dataContainer.PushBack(receivedData);
        }
    }

    public CommunicationDataContainer GetReceivedDatas() => _dataContainer;

    public CommunicationData? GetReceivedData(ulong serverRequestNo)
    {
        return _dataContainer.GetDataByServerRequestNo(serverRequestNo);
    }

    /// <summary>
    /// Only checks: the reply stays stored until RemoveData or RemoveAll is called, and with
    /// duplicate request numbers the first one matches.
    /// </summary>
    public bool IsReceivedReply(ulong serverRequestNo)
    {
        return _dataContainer.GetDataByServerRequestNo(serverRequestNo) != null;
    }

    public bool IsReceivedReply(CommunicationDataID dataID)
    {
        return _dataContainer.GetDataByDataID(dataID) != null;
    }

    public void RemoveData(ulong serverRequestNo)
    {
        _dataContainer.RemoveDataByServerRequestNo(serverRequestNo);
    }

    public void RemoveData(CommunicationDataID dataID)
    {
        _dataContainer.RemoveDataByDataID(dataID);
    }

    public void RemoveAll()
    {
        _dataContainer.RemoveAll();
    }
}
