/*
 * Queues outgoing messages and feeds them to a sender one at a time, in the order they were added.
 */
namespace BattleEngine.Adapter;

/// <summary>
/// 送信アダプター
/// </summary>
public sealed class SendAdapter : BattleAdapter
{
    public struct SetupParam
    {
        public CommunicationDataSender? Sender;
    }

    private CommunicationDataSender? _sender;
    private readonly CommunicationDataContainer _dataContainer;

    public SendAdapter()
    {
        _dataContainer = new CommunicationDataContainer(0);
    }

    public void Setup(SetupParam param)
    {
        _sender = param.Sender;
    }

    public override void Update()
    {
        if (_sender == null) return;

        // The sender runs before a new item is handed over, so data passed to it in one Update is
        // delivered by the next Update.
        _sender.Update();
        if (!_sender.IsSendFinished())
            return;

        if (_dataContainer.GetDataCount() > 0)
        {
            var sendData = _dataContainer.GetData(0)!;
            _dataContainer.RemoveData(0);
            _sender.SetSendData(sendData);
        }
    }

    public void AddSendData(CommunicationData data)
    {
        _dataContainer.PushBack(data);
    }

    public void RemoveAll()
    {
        _dataContainer.RemoveAll();
    }
}
