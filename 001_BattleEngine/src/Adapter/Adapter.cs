/*
 * Builds the paired send and receive adapters that a battle server and client use to talk, and
 * updates adapters as a group. AdapterFactory picks the local or remote CommunicationModuleFactory
 * on each call, asks it for a sender and a receiver by connection ID, and wraps them in a
 * SendAdapter and ReceiveAdapter stored in an AdapterSet. Server and client sets use mirrored
 * routes, so what one side sends on a route is what the other side receives on it. Setup must run
 * before any Create call.
 */
#nullable enable
using System.Collections.Generic;
using System.Diagnostics;

namespace BattleEngine.Adapter;

/// <summary>
/// バトルアダプター / アダプターファクトリ
///
/// SendAdapter: データを送信する
/// ReceiveAdapter: データを受信する
///
/// AdapterFactory:  CreateServerAdapter / CreateClientAdapterを使用してアダプターを作成する
/// AdapterManager: アダプター管理を行う
/// </summary>
public abstract class BattleAdapter
{
    /// <summary>
    /// アダプター更新
    /// </summary>
    public virtual void Update() { }
}

public sealed class AdapterFactory
{
    public struct SetupParam
    {
        public CommunicationModuleFactory LocalCommunicationModuleFactory;
        public CommunicationModuleFactory RemoteCommunicationModuleFactory;
    }

    /// <summary>
    /// Filled by Setup. If a Create call selects a factory that is still null, the assertion fires
    /// in debug builds and the call then dereferences null.
    /// </summary>
    private CommunicationModuleFactory? _localFactory;
    private CommunicationModuleFactory? _remoteFactory;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="param">初期パラメータ</param>
    public void Setup(SetupParam param)
    {
        _localFactory = param.LocalCommunicationModuleFactory;
        _remoteFactory = param.RemoteCommunicationModuleFactory;
    }

    /// <summary>
    /// 戦闘サーバー用アダプターセットを作成する
    /// </summary>
    /// <param name="battleID">戦闘ID</param>
    /// <param name="clientID">クライアントID</param>
    /// <param name="isRemote">リモートで作るならtrue</param>
    public AdapterSet CreateServerAdapter(uint battleID, byte clientID, bool isRemote)
    {
        // The server sends requests on ServerRequest and listens for replies on ClientReply, both
        // tagged with the same battle and client IDs.
        var srConnectID = new CommunicationConnectID(battleID, CommunicationRouteID.ServerRequest, clientID);
        var scrConnectID = new CommunicationConnectID(battleID, CommunicationRouteID.ClientReply, clientID);

        var sender = CreateSender(srConnectID, isRemote);
        var receiver = CreateReceiver(scrConnectID, isRemote);

        var adapterSet = new AdapterSet();
        CreateSetupAdapter(adapterSet, sender!, receiver!);
        return adapterSet;
    }

    /// <summary>
    /// 戦闘クライアント用アダプターセットを作成する
    /// </summary>
    /// <param name="battleID">戦闘ID</param>
    /// <param name="clientID">クライアントID</param>
    /// <param name="isRemote">リモートで作るならtrue</param>
    public AdapterSet CreateClientAdapter(uint battleID, byte clientID, bool isRemote)
    {
        // This is the mirror of the server set. The client's receiver uses ServerRequest, so with
        // the local factory it is the very receiver attached to the server's sender for the same
        // client ID.
        var srConnectID = new CommunicationConnectID(battleID, CommunicationRouteID.ClientReply, clientID);
        var scrConnectID = new CommunicationConnectID(battleID, CommunicationRouteID.ServerRequest, clientID);

        var sender = CreateSender(srConnectID, isRemote);
        var receiver = CreateReceiver(scrConnectID, isRemote);

        var adapterSet = new AdapterSet();
        CreateSetupAdapter(adapterSet, sender!, receiver!);
        return adapterSet;
    }

    private CommunicationDataSender? CreateSender(CommunicationConnectID connectID, bool isRemote)
    {
        var factory = isRemote ? _remoteFactory : _localFactory;
        Debug.Assert(factory != null, "AdapterFactory: required CommunicationModuleFactory is null");
        return factory!.CreateSender(connectID);
    }

    private CommunicationDataReceiver? CreateReceiver(CommunicationConnectID connectID, bool isRemote)
    {
        var factory = isRemote ? _remoteFactory : _localFactory;
        Debug.Assert(factory != null, "AdapterFactory: required CommunicationModuleFactory is null");
        return factory!.CreateReceiver(connectID);
    }

    /// <summary>
    /// Each call makes fresh adapters around the given modules. They are not added to any
    /// AdapterManager here, so the caller must register them for Update to run.
    /// </summary>
    private static void CreateSetupAdapter(AdapterSet adapterSet,
        CommunicationDataSender sender, CommunicationDataReceiver receiver)
    {
        var sendAdapter = new SendAdapter();
        sendAdapter.Setup(new SendAdapter.SetupParam { Sender = sender });

        var receiveAdapter = new ReceiveAdapter();
        receiveAdapter.Setup(new ReceiveAdapter.SetupParam { Receiver = receiver });

        adapterSet.SendAdapter = sendAdapter;
        adapterSet.ReceiveAdapter = receiveAdapter;
    }
}

public sealed class AdapterSet
{
    public SendAdapter? SendAdapter { get; set; }
    public ReceiveAdapter? ReceiveAdapter { get; set; }
}

/// <summary>
/// アダプターマネージャ
/// </summary>
public sealed class AdapterManager
{
    /// <summary>
    /// Adapters are updated in the order they were added.
    /// </summary>
    private readonly List<BattleAdapter> _adapters = new();

    public void AddAdapter(BattleAdapter adapter) { _adapters.Add(adapter); }
    /// <summary>
    /// If an adapter was added twice, only its first occurrence is removed.
    /// </summary>
    public void RemoveAdapter(BattleAdapter adapter) { _adapters.Remove(adapter); }

    /// <summary>
    /// 全アダプターを一括更新
    /// </summary>
    public void UpdateAllAdapters()
    {
        // The count is reread on each pass, so an adapter added during an Update is also updated
        // within this same call.
        for (int i = 0; i < _adapters.Count; i++)
        {
            _adapters[i].Update();
        }
    }
}
