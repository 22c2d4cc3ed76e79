namespace BattleEngine.Adapter;

/// <summary>
/// 様々な手段の通信モジュールを生成するファクトリモジュール
/// </summary>
public abstract class CommunicationModuleFactory
{
    /// <summary>
    /// データ送信モジュール作成
    /// </summary>
    /// <param name="connectID">接続ID</param>
    public abstract CommunicationDataSender? CreateSender(CommunicationConnectID connectID);

    /// <summary>
    /// データ受信モジュール作成
    /// </summary>
    /// <param name="connectID">接続ID</param>
    public abstract CommunicationDataReceiver? CreateReceiver(CommunicationConnectID connectID);
}
