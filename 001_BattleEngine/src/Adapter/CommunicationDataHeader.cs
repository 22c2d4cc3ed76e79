/*
 * Header fields stored at the front of every message.
 */
namespace BattleEngine.Adapter;

/// <summary>
/// 通信データヘッダー
/// </summary>
public struct CommunicationDataHeader
{
    public CommunicationDataID DataID;
    public ulong ServerRequestNo;
    public ulong BattleProgress;
    public byte ClientID;

    /// <summary>
    /// Only an explicit new runs this constructor; default(CommunicationDataHeader) leaves every
    /// field zeroed.
    /// </summary>
    public CommunicationDataHeader()
    {
        DataID = CommunicationDataID.None;
        ServerRequestNo = 0;
        BattleProgress = 0;
        ClientID = 5;
    }
}
