/*
 * Common base for senders and receivers that stores the connection ID each is built with.
 */
namespace BattleEngine.Adapter;

/// <summary>
/// バッファ、通信等を行う通信モジュール
/// </summary>
public abstract class CommunicationModule
{
    private readonly CommunicationConnectID _connectID;

    protected CommunicationModule(CommunicationConnectID connectID)
    {
        _connectID = connectID;
    }
}
