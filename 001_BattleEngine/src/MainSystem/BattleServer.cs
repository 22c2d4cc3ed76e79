/*
 * Runs one battle's server side: it holds the battle driver, a flow generator built on the
 * driver's command queue and section container, and per-client send/receive adapters. Clients are
 * registered by ID. Each request goes through SendRequestCore, which numbers the request, asks the
 * flow generator for the commands that fit the request kind, and advances the progress counter. It
 * then returns the request number together with the interrupt code or escape outcome. Client
 * instructions collect in a shared table that the instruction-driven request kinds consume and
 * then clear. Reply-wait calls report success at once.
 */
using System.Collections.Generic;
using BattleEngine.Adapter;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Director;
using BattleEngine.Section;
using BattleEngine.Daldedor.Unit;
using BattleEngine.ServerCommand;

namespace BattleEngine.MainSystem;

/// <summary>
/// 通信バトルサーバー実装。
/// 各サブシステムを保持し、サーバーコマンド生成・送信・結果判定を担当する。
/// IServerQuery インターフェースを実装する。
/// </summary>
public class BattleServer : IServerQuery
{
    // Section Layer への参照
    private readonly BattleEngine.Section.IMainModuleQuery _mainModule;
    private readonly BattleEnv.BattleEnv _battleEnv;
    private readonly BattleDriver _battleDriver;

    // サーバーコマンド生成
    private readonly BattleFlowGenerator _flowGenerator;
    /// <summary>
    /// Request number returned as ServerRequestNo. It is incremented before each request is
    /// handled, so the first request after construction or InitSendDataSerialNo gets 1.
    /// </summary>
    private uint _sendDataSerialNo;
    /// <summary>
    /// Instruction table handed out by GetClientInstructions. SendRequestCore passes it to the
    /// generator for the four instruction-driven request kinds and resets it right after, so
    /// instructions never carry over into a later request.
    /// </summary>
    private readonly ClientInstructions _clientInstructions;

    // 通信アダプタ管理
    private readonly AdapterManager _adapterManager;
    private readonly AdapterFactory _adapterFactory;
    /// <summary>
    /// Both adapter arrays are indexed directly by client ID and have five slots. A slot stays null
    /// until RegisterClient stores that client's adapters.
    /// </summary>
    private readonly ReceiveAdapter?[] _receiveAdapters = new ReceiveAdapter?[5];
    private readonly SendAdapter?[] _sendAdapters = new SendAdapter?[5];

    // 登録済みクライアントIDの集合
    private readonly HashSet<byte> _registeredClients;

    /// <summary>バトル進捗カウンタ</summary>
    private ulong _battleProgress = 0;

    // サーバーコマンドの値（内部状態）
    private InterruptCode _lastInterruptCode = InterruptCode.None;
    /// <summary>
    /// SendRequestCore clears these two flags at the start of every request, so they only ever
    /// describe the most recent request. IsChangeSelectedInReplyData reads the escape flag.
    /// </summary>
    private bool _lastEscapeSucceeded = false;
    /// <summary>
    /// Filled only by SetBattleResult. The constructor sets it to default so every field starts
    /// zeroed.
    /// </summary>
    private BattleResultContext _resultContext;

    // IServerQuery
    private readonly StandaloneServerRequestGeneratorQuery _serverRequestGeneratorQuery;

    /// <summary>
    /// The battle calculator is reseeded before the driver and generator exist. The driver is
    /// initialized before its command queue and section container are handed to the flow generator.
    /// The query wrapper is built last because it captures this server.
    /// </summary>
    public BattleServer(
        BattleEngine.Section.IMainModuleQuery mainModule,
        ulong randSeed,
        BattleEnv.BattleEnv battleEnv,
        in BattleDriver.SetupParam driverSetupParam,
        AdapterFactory adapterFactory)
    {
        _mainModule = mainModule;
        _battleEnv = battleEnv;
        _sendDataSerialNo = 0;
        _clientInstructions = new ClientInstructions();
        _registeredClients = new HashSet<byte>();
        _battleProgress = 0;

        _lastInterruptCode = InterruptCode.None;
        _lastEscapeSucceeded = false;
        _resultContext = default;

        _adapterManager = new AdapterManager();
        _adapterFactory = adapterFactory;

        mainModule.GetBattleCalc().ResetSys(randSeed);

        _battleDriver = new BattleDriver(in driverSetupParam);
        _battleDriver.Initialize();

        // バトルフロージェネレータ
        _flowGenerator = new BattleFlowGenerator(
            _mainModule,
            _battleEnv,
            _battleDriver.GetServerCommandQueue(),
            _battleDriver.GetSectionContainer());

        _serverRequestGeneratorQuery = new StandaloneServerRequestGeneratorQuery(this);
    }

    // ================================================================
    // 通信アダプタ初期化
    // ================================================================

    /// <summary>
    /// クライアントを登録し、アダプタを作成・追加する。
    /// </summary>
    public void RegisterClient(byte clientID)
    {
        // The ID is used as an index into the five-slot adapter arrays, so it has to be 0 to 4.
        // The set entry makes IsClientExist and the time-limit scan see the client even when the
        // factory returns no adapters.
        _registeredClients.Add(clientID);
        AdapterSet adapterSet = _adapterFactory.CreateServerAdapter(0, clientID, false);
        _sendAdapters[clientID] = adapterSet.SendAdapter;
        _receiveAdapters[clientID] = adapterSet.ReceiveAdapter;
        // A null adapter is still stored in its slot, so GetSendAdapter or GetReceiveAdapter
        // return null for it, but only non-null adapters are added to the manager that
        // UpdateAllAdapters drives.
        if (adapterSet.SendAdapter != null)
            _adapterManager.AddAdapter(adapterSet.SendAdapter);
        if (adapterSet.ReceiveAdapter != null)
            _adapterManager.AddAdapter(adapterSet.ReceiveAdapter);
    }

    /// <summary>全アダプタを更新する</summary>
    public void InitAllAdapter()
    {
        _adapterManager.UpdateAllAdapters();
    }

    /// <summary>送信データシリアル番号を初期化する</summary>
    public void InitSendDataSerialNo()
    {
        _sendDataSerialNo = 0;
    }

    // ================================================================
    // 通信（Store/Restore）
    // ================================================================

    /// <summary>
    /// 通信：全クライアントにリクエストを送信し応答を待つ。
    /// Standalone では Store/Restore は不要。
    /// </summary>
    public ServerRequestResult SendRequest(CommunicationDataID dataID)
    {
        // SendRequest and SendRequestAlone share SendRequestCore, so a single-client request
        // advances the serial number and progress counter exactly as a broadcast does.
        return SendRequestCore(dataID);
    }

    /// <summary>
    /// 通信：指定クライアントのみにリクエストを送信し応答を待つ。
    /// </summary>
    public ServerRequestResult SendRequestAlone(CommunicationDataID dataID, byte clientID)
    {
        return SendRequestCore(dataID);
    }

    /// <summary>
    /// 通信：全クライアントの受信応答を待つ。
    /// Standalone では即座に true を返す。
    /// </summary>
    public bool WaitAllReceiveReply(uint serverRequestNo) => true;

    /// <summary>
    /// 通信：指定クライアントの受信応答を待つ。
    /// Standalone では即座に true を返す。
    /// </summary>
    public bool WaitReceiveReply(uint serverRequestNo, byte clientID) => true;

    // ================================================================
    // サーバーコマンド実行 API
    // ================================================================

    /// <summary>
    /// バトル終了結果を設定する。
    /// MainSystem からコピーした結果情報を記録。
    /// </summary>
    public void SetBattleResult()
    {
        _resultContext.ResultCode = _mainModule.GetBattleResult();
        _resultContext.ResultCause = _mainModule.GetBattleResultCause();
        _resultContext.ClientID = _mainModule.GetPlayerClientID();
    }

    /// <summary>
    /// 残り時間 0 のクライアントが存在するかチェックする。
    /// 残り時間制限がない場合は false。
    /// </summary>
    public bool IsClientLimitTimeOver()
    {
        // When no client time limit is in force, the answer is false without looking at any
        // client.
        if (!_mainModule.IsClientLimitTimeExist())
            return false;

        // Only registered IDs among 0 to 4 are checked, and the first one with zero time left
        // returns true. For example, if clients 0 and 2 are registered and client 2 has 0 left,
        // the result is true.
        for (byte i = 0; i < 5; i++)
        {
            if (!IsClientExist(i)) continue;
            if (_battleEnv.GetTimeLimit().GetClientLimitTime(i) == 0) return true;
        }
        return false;
    }

    /// <summary>
    /// バトル時間情報を保存する。
    /// Standalone では不要。
    /// </summary>
    public void StoreClientLimitTime(uint serverRequestNo) { }

    /// <summary>
    /// 指定クライアントが存在するか判定する。
    /// </summary>
    public bool IsClientExist(byte clientID)
    {
        return _registeredClients.Contains(clientID);
    }

    /// <summary>
    /// 行動データを復元する。
    /// Standalone では不要。
    /// </summary>
    public void RestoreActionData(ClientInstruction instruction) { }

    /// <summary>
    /// 割り込んできたポケモン情報を復元する。
    /// Standalone では不要。
    /// </summary>
    public void RestoreIntrudePokeData(ClientInstruction instruction) { }

    /// <summary>未処理受信データから指定リクエスト分のクライアント命令を取り出す</summary>
    public void GetOutClientInstructionFromUnProcessedReplyData(ClientInstruction instruction, uint serverRequestNo)
    {
    }

    /// <summary>未処理受信データから指定リクエスト・クライアント分のクライアント命令を取り出す</summary>
    public void GetOutClientInstructionFromUnProcessedReplyData(ClientInstruction instruction, uint serverRequestNo, byte clientID)
    {
    }

    /// <summary>指定クライアントの受信アダプタを取得する</summary>
    public ReceiveAdapter? GetReceiveAdapter(byte clientID)
    {
        // IDs of 5 or more return null instead of indexing past the array. A valid but
        // unregistered slot also yields null.
        return clientID < 5 ? _receiveAdapters[clientID] : null;
    }

    /// <summary>指定クライアントの送信アダプタを取得する</summary>
    public SendAdapter? GetSendAdapter(byte clientID)
    {
        return clientID < 5 ? _sendAdapters[clientID] : null;
    }

    /// <summary>バトルドライバへの読み取り専用インターフェースを取得する</summary>
    public IBattleDriverQuery GetBattleDriver()
    {
        return _battleDriver;
    }

    /// <summary>バトルドライバクラスへの参照を取得する</summary>
    public BattleDriver GetBattleDriverConcrete()
    {
        return _battleDriver;
    }

    /// <summary>サーバーリクエスト生成インターフェースを取得する</summary>
    public IServerRequestGeneratorQuery GetServerRequestGenerator()
    {
        return _serverRequestGeneratorQuery;
    }

    /// <summary>応答データにて指定クライアントの選出が変更されているか判定する</summary>
    public bool IsChangeSelectedInReplyData(uint serverRequestNo, byte playerClientID)
    {
        // The answer depends only on the escape flag from the last request. After an escape
        // request that succeeded it is false. After any other request it is true, because
        // SendRequestCore clears the flag first.
        return !_lastEscapeSucceeded;
    }

    /// <summary>応答データから指定対戦相手クライアントのポケモンIDを取得する</summary>
    public uint GetEnemyPutPokeIDFromReplyData(uint serverRequestNo, byte enemyClientID)
    {
        return 0;
    }

    /// <summary>ゲストクライアントのバトル時間制限を復元する</summary>
    public void CMDCHECK_RestoreClientLimitTime()
    {
    }

    /// <summary>サーバーコマンドを生成する</summary>
    public void CMDCHECK_Make()
    {
    }

    /// <summary>クライアント命令テーブルを取得する（内部用）</summary>
    public ClientInstructions GetClientInstructions() => _clientInstructions;

    /// <summary>バトルフロージェネレータを取得する（内部用）</summary>
    public BattleFlowGenerator GetBattleFlowGenerator() => _flowGenerator;

    /// <summary>バトル進捗値を取得する</summary>
    public ulong GetBattleProgress() => _battleProgress;

    // ================================================================
    // 内部
    // ================================================================

    private ServerRequestResult SendRequestCore(CommunicationDataID dataID)
    {
        // The counter moves before the switch, so every request kind, including unknown IDs,
        // consumes a number.
        _sendDataSerialNo++;
        // Clearing both flags means a kind that sets only one of them reports the other as None or
        // false.
        _lastInterruptCode = InterruptCode.None;
        _lastEscapeSucceeded = false;

        switch (dataID)
        {
            // First entry takes no client instructions, so the table is left untouched here.
            case CommunicationDataID.ServerCommandFirstBattleIn_Request:
                _lastInterruptCode = _flowGenerator.GenerateOperations_FirstPokeIn();
                _battleProgress++;
                break;
            case CommunicationDataID.ServerCommandAfterActionSelect_Request:
                // Instructions are read by the generator first and reset afterwards. Resetting
                // before the call would hand the generator an empty table.
                _lastInterruptCode = _flowGenerator.GenerateOperations(_clientInstructions);
                _battleProgress++;
                _clientInstructions.Reset();
                break;
            case CommunicationDataID.ServerCommandAfterCoverPokeSelect_Request:
                _lastInterruptCode = _flowGenerator.GenerateOperations_ForCover(_clientInstructions);
                _battleProgress++;
                _clientInstructions.Reset();
                break;
            case CommunicationDataID.ServerCommandAfterInterruptPokeChange_Request:
                _lastInterruptCode = _flowGenerator.GenerateOperations_ForInterruptPokeChange(_clientInstructions);
                _battleProgress++;
                _clientInstructions.Reset();
                break;
            case CommunicationDataID.ServerCommandPokeChangeAfterFirstPokeIn_Request:
                _lastInterruptCode = _flowGenerator.GenerateOperations_PokeChange_AfterFirstPokeIn(_clientInstructions);
                _battleProgress++;
                _clientInstructions.Reset();
                break;
            case CommunicationDataID.ServerCommandEscapeByChangeOrEscape_Request:
                // Only the escape outcome is set, so the result for an escape request always
                // carries InterruptCode.None.
                _lastEscapeSucceeded = _flowGenerator.GenerateOperations_ForEscape();
                _battleProgress++;
                break;
            case CommunicationDataID.ServerCommandIntrudePokeIn_Request:
                // Intrusion requests are built from what the driver currently holds, not from
                // client instructions.
                _lastInterruptCode = _flowGenerator.GenerateOperations_ForIntrudePokeIn(_battleDriver.GetIntrudePokeInRequest());
                _battleProgress++;
                break;
            // Any other ID still advances progress by one but generates no commands. This leaves
            // both flags cleared, so the request returns None and false.
            default:
                _battleProgress++;
                break;
        }

        // The result copies the current serial number and the two flags, so callers see exactly
        // what this call produced.
        ServerRequestResult result = new()
            {
                ServerRequestNo = _sendDataSerialNo,
                InterruptCode = _lastInterruptCode,
                IsEscapeSucceeded = _lastEscapeSucceeded
            };
        return result;
    }

    #region IServerRequestGeneratorQuery

    /// <summary>
    /// Implements the request-generator query by holding a back-reference to the owning server.
    /// </summary>
    private class StandaloneServerRequestGeneratorQuery : IServerRequestGeneratorQuery
    {
        private readonly BattleServer _server;

        public StandaloneServerRequestGeneratorQuery(BattleServer server)
        {
            _server = server;
        }
        

        public void SetSendData_ConfirmCounterPokeChange(uint pokeID)
        {
        }
    }

    #endregion

    #region 内部記録構造体

    /// <summary>バトル結果情報記録</summary>
    private struct BattleResultContext
    {
        /// <summary>
        /// Filled by SetBattleResult from the main module's result, its cause and the player client
        /// ID.
        /// </summary>
        public BattleResult ResultCode;
        public ResultCause ResultCause;
        public byte ClientID;
    }

    #endregion
}
