using System;
using System.Runtime.InteropServices;
using BattleEngine.Adapter;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;

namespace BattleEngine.MainSystem
{
    public class BattleClient
    {
        /// <summary>
        /// A ServerRequestNo of zero marks data that has no server request number: such data is
        /// never stored in the receive or send containers, so it cannot be found again by number.
        /// </summary>
        private const ulong ServerRequestNoNull = 0;
        /// <summary>
        /// A header ClientID equal to this value is accepted by every client, just as the client's
        /// own ID is, in both request and command processing.
        /// </summary>
        private const byte ClientIDAll = 5;

        /// <summary>
        /// Supplies the setup limit time and the game time-over check, and receives notices of
        /// command check errors.
        /// </summary>
        private readonly MainModule _mainModule;
        private readonly BattleEngine.BattleEnv.BattleEnv _battleEnv;
        private readonly ServerCommandProcessor _serverCommandProcessor;
        private SendAdapter _sendAdapter;
        private ReceiveAdapter _receiveAdapter;
        /// <summary>
        /// Holds replies already sent, keyed by ServerRequestNo, so that a repeated request is
        /// answered by sending the stored reply again instead of processing it a second time.
        /// </summary>
        private readonly CommunicationDataContainer _sendDataContainer;
        /// <summary>
        /// Holds received data with a nonzero ServerRequestNo, one entry per number.
        /// </summary>
        private readonly CommunicationDataContainer _receiveDataContainer;
        private readonly BattleRandom _random;
        private readonly byte _clientID;
        private readonly ClientType _clientType;
        private readonly BagMode _bagMode;
        private bool _commError;
        /// <summary>
        /// The battle progress this client has adopted. It gates which requests may be taken and is
        /// the base for the command check, which expects each command to be exactly one step ahead.
        /// </summary>
        private ulong _battleProgress;
        private BattleServer _cmdCheckServer;
        private bool _cmdCheckEnable;
        /// <summary>
        /// One limit time per client slot, indexed by client ID 0 to 4. It starts at the setup
        /// value and is replaced by SyncClientLimitTime requests.
        /// </summary>
        private readonly ushort[] _syncClientLimitTime = new ushort[5];
        /// <summary>
        /// Scratch header reused for every reply to a request. Each field is overwritten before
        /// use, so a value not set in a given path keeps whatever the previous reply left there.
        /// </summary>
        private CommunicationDataHeader _requestReturnDataHeader;
        /// <summary>
        /// Scratch header for replies to server commands, kept apart from the request header so
        /// that handling a request does not change the command reply state.
        /// </summary>
        private CommunicationDataHeader _commandReturnDataHeader;
        private byte _requestSeq;
        private byte _commandSeq;

        public BattleClient(MainModule mainModule, BattleEngine.BattleEnv.BattleEnv battleEnv,
            ServerCommandProcessor serverCommandProcessor, BattleCommMode commMode, ushort clientID,
            ClientType clientType, BagMode bagMode, ulong randSeed, byte dataContainerCount)
        {
            _mainModule = mainModule;
            _battleEnv = battleEnv;
            _serverCommandProcessor = serverCommandProcessor;
            _sendDataContainer = new CommunicationDataContainer(dataContainerCount);
            _receiveDataContainer = new CommunicationDataContainer(dataContainerCount);
            // The ID is narrowed to a byte, so values above 255 wrap. SyncClientLimitTime also
            // indexes the five-entry time array with it.
            _clientID = (byte)clientID;
            _clientType = clientType;
            _bagMode = bagMode;
            _commError = false;
            _cmdCheckServer = null;
            _cmdCheckEnable = false;
            _requestSeq = 0;
            _commandSeq = 0;
            _battleProgress = 0;
            _random = new BattleRandom();
            // The random generator is seeded with the caller's seed at construction.
            _random.Initialize(randSeed);
            // This must run after _mainModule is assigned, because it reads the setup parameters
            // from it.
            InitClientLimitTime();
        }

        private void InitClientLimitTime()
        {
            // Every slot gets the same initial value, whether or not a client exists in that slot.
            ushort limitTime = _mainModule.GetSetupParam().LimitTimeClient;
            for (int i = 0; i < _syncClientLimitTime.Length; i++)
            {
                _syncClientLimitTime[i] = limitTime;
            }
        }

        /// <summary>
        /// Until this is called, the adapters are null. The receive paths then return null or
        /// false, and the send paths do nothing.
        /// </summary>
        public void AttachAdapter(AdapterSet adapterSet)
        {
            _sendAdapter = adapterSet.SendAdapter;
            _receiveAdapter = adapterSet.ReceiveAdapter;
        }

        /// <summary>
        /// Enables the command check only while a server is attached. SetCmdCheckEnable can turn it
        /// back on without a server, but CheckServerCommandRightfulness still skips the check while
        /// _cmdCheckServer is null.
        /// </summary>
        public void AttachCmdCheckServer(BattleServer server)
        {
            _cmdCheckServer = server;
            _cmdCheckEnable = true;
        }

        public void DetachCmdCheckServer()
        {
            _cmdCheckServer = null;
            _cmdCheckEnable = false;
        }

        public BattleServer GetCmdCheckServer() => _cmdCheckServer;
        public bool IsCmdCheckEnable() => _cmdCheckEnable;
        public void SetCmdCheckEnable(bool enable) => _cmdCheckEnable = enable;
        public byte GetClientID() => _clientID;
        public BattleEngine.BattleEnv.BattleEnv GetBattleEnv() => _battleEnv;
        public ClientType GetClientType() => _clientType;
        public BagMode GetBagMode() => _bagMode;
        public BattleRandom GetRandom() => _random;
        public SendAdapter GetSendAdapter() => _sendAdapter;
        public ReceiveAdapter GetReceiveAdapter() => _receiveAdapter;
        public CommunicationDataContainer GetReceivedDataContainer() => _receiveDataContainer;
        public ulong GetBattleProgress() => _battleProgress;

        /// <summary>
        /// Once set, the flag is never cleared here, and every later Main call returns true at once
        /// without reading any data.
        /// </summary>
        public void NotifyCommError()
        {
            _commError = true;
        }

        public bool IsGameTimeOver()
        {
            return _mainModule.CheckGameLimitTimeOver();
        }

        /// <summary>
        /// An ID outside the five slots yields 0 instead of throwing.
        /// </summary>
        public ushort GetSyncClientTime(byte clientID)
        {
            if (clientID < _syncClientLimitTime.Length)
                return _syncClientLimitTime[clientID];
            return 0;
        }

        /// <summary>
        /// Copies only as many entries as both arrays hold, so with a shorter destination the
        /// remaining slots are not copied.
        /// </summary>
        public void GetSyncClientTime(ushort[] dest)
        {
            Array.Copy(_syncClientLimitTime, dest, Math.Min(_syncClientLimitTime.Length, dest.Length));
        }

        /// <summary>
        /// Copies the shorter length, so a shorter source array leaves the later slots unchanged.
        /// </summary>
        public void SetSyncClientTime(ushort[] times)
        {
            Array.Copy(times, _syncClientLimitTime, Math.Min(times.Length, _syncClientLimitTime.Length));
        }

        /// <summary>
        /// Each call handles at most one request and then at most one server command. It returns
        /// true when a communication error has been flagged or a QuitBattle request has been
        /// answered. ProcessServerCommand always returns false, so a command never ends the loop.
        /// </summary>
        public bool Main()
        {
            if (_commError)
                return true;
            if (ProcessServerRequest())
                return true;
            if (ProcessServerCommand())
                return true;
            return false;
        }

        /// <summary>
        /// Takes the oldest eligible request, stores it, and answers it with exactly one reply. A
        /// duplicate gets the cached reply again; QuitBattle gets an empty reply and returns true;
        /// inline requests get their own reply; any other request gets an empty reply with the
        /// mapped reply ID.
        /// </summary>
        private bool ProcessServerRequest()
        {
            CommunicationData commData = GetCommunicationDataToRequestProcess();
            if (commData == null)
                return false;

            CommunicationDataHeader header = commData.GetHeader();
            if (header.DataID == CommunicationDataID.None)
                return false;

            // The request is stored before the client ID is checked, so data addressed to another
            // client is still stored.
            RegisterReceivedData(commData);

            if (header.ClientID != _clientID && header.ClientID != ClientIDAll)
                return false;

            // The same ServerRequestNo already has a reply on record, which means the server
            // resent the request. Sending the stored reply again keeps this client from acting on
            // it twice.
            CommunicationData existingData = _sendDataContainer.GetDataByServerRequestNo(header.ServerRequestNo);
            if (existingData != null)
            {
                ReturnToServer(existingData);
                return false;
            }

            _requestReturnDataHeader.DataID = GetReplyDataID(header.DataID);
            _requestReturnDataHeader.ServerRequestNo = header.ServerRequestNo;
            _requestReturnDataHeader.BattleProgress = header.BattleProgress;

            if (header.DataID == CommunicationDataID.QuitBattle_Request)
            {
                ReturnToServer(CreateDummyCommunicationData(_requestReturnDataHeader));
                return true;
            }

            CommunicationData requestResult = ProcessInlineRequest(commData);
            if (requestResult != null)
            {
                ReturnToServer(requestResult);
                return false;
            }

            ReturnToServer(CreateDummyCommunicationData(_requestReturnDataHeader));
            return false;
        }

        /// <summary>
        /// Returns null for any ID it does not handle, and the caller then sends an empty reply
        /// instead.
        /// </summary>
        private CommunicationData ProcessInlineRequest(CommunicationData data)
        {
            switch (data.GetHeader().DataID)
            {
                case CommunicationDataID.SendLatestReply_Request:
                case CommunicationDataID.SendClientLimitTime_Request:
                    // Both IDs are answered by resending the body of the latest stored reply,
                    // relabelled with the reply ID of this request.
                    return GetReturnDataAgain();
                case CommunicationDataID.SyncClientLimitTime_Request:
                    SyncClientLimitTime(data);
                    return CreateDummyCommunicationData(_requestReturnDataHeader);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Takes the lowest-numbered server command no matter what its progress is. It drops
        /// commands for other clients, replays a cached reply for a duplicate, checks that progress
        /// is one step ahead, runs the command processor, then adopts the command's progress and
        /// sends an empty reply.
        /// </summary>
        private bool ProcessServerCommand()
        {
            CommunicationData commData = GetCommunicationDataToCommandProcess();
            if (commData == null)
                return false;

            CommunicationDataHeader header = commData.GetHeader();
            if (header.DataID == CommunicationDataID.None)
                return false;

            // Unlike the request path, this ID check comes before the data is stored, so commands
            // addressed to other clients are not stored.
            if (header.ClientID != _clientID && header.ClientID != ClientIDAll)
                return false;

            RegisterReceivedData(commData);

            CommunicationData existingData = _sendDataContainer.GetDataByServerRequestNo(header.ServerRequestNo);
            if (existingData != null)
            {
                ReturnToServer(existingData);
                return false;
            }

            _commandReturnDataHeader.DataID = GetReplyDataID(header.DataID);
            _commandReturnDataHeader.ServerRequestNo = header.ServerRequestNo;
            _commandReturnDataHeader.BattleProgress = header.BattleProgress;

            // This runs before _battleProgress is updated below, so the check compares the
            // incoming progress with the value adopted from the previous command.
            CheckServerCommandRightfulness(commData);
            _serverCommandProcessor?.ProcessAllCommands();

            // GetReplyDataID maps every server command request to its reply ID, and reply IDs fall
            // through unchanged. So every command that reaches this point moves _battleProgress to
            // its header value.
            if (IsServerCommandReply(_commandReturnDataHeader.DataID))
            {
                _battleProgress = _commandReturnDataHeader.BattleProgress;
            }

            ReturnToServer(CreateDummyCommunicationData(_commandReturnDataHeader));
            return false;
        }

        /// <summary>
        /// Selects the server command with the smallest ServerRequestNo and removes it from the
        /// adapter by that number. Given commands numbered 8 and 6, number 6 is returned first.
        /// </summary>
        public CommunicationData GetCommunicationDataToCommandProcess()
        {
            if (_receiveAdapter == null) return null;
            CommunicationDataContainer container = _receiveAdapter.GetReceivedDatas();
            if (container == null) return null;

            CommunicationData minServerCommand = null;
            for (int i = 0; i < container.GetDataCount(); i++)
            {
                CommunicationData data = container.GetData(i);
                if (data == null) continue;
                CommunicationDataHeader header = data.GetHeader();
                if (!IsServerCommand(header.DataID)) continue;
                if (minServerCommand == null || header.ServerRequestNo < minServerCommand.GetHeader().ServerRequestNo)
                    minServerCommand = data;
            }

            if (minServerCommand != null)
            {
                _receiveAdapter.RemoveData(minServerCommand.GetHeader().ServerRequestNo);
            }
            return minServerCommand;
        }

        /// <summary>
        /// Selects the non-command entry with the smallest ServerRequestNo whose BattleProgress
        /// does not exceed ours. With progress 3 and entries (no 5, progress 4), (no 7, progress 2)
        /// and (no 9, progress 3), it returns no 7, because no 5 must wait until progress reaches
        /// 4. With isCheck the entry is only looked at and not removed.
        /// </summary>
        public CommunicationData GetCommunicationDataToRequestProcess(bool isCheck = false)
        {
            if (_receiveAdapter == null) return null;
            CommunicationDataContainer container = _receiveAdapter.GetReceivedDatas();
            if (container == null) return null;

            CommunicationData minRequest = null;
            for (int i = 0; i < container.GetDataCount(); i++)
            {
                CommunicationData data = container.GetData(i);
                if (data == null) continue;
                CommunicationDataHeader header = data.GetHeader();
                if (IsServerCommand(header.DataID)) continue;
                if (header.BattleProgress > _battleProgress) continue;
                if (minRequest == null || header.ServerRequestNo < minRequest.GetHeader().ServerRequestNo)
                    minRequest = data;
            }

            if (!isCheck && minRequest != null)
            {
                _receiveAdapter.RemoveData(minRequest.GetHeader().ServerRequestNo);
            }
            return minRequest;
        }

        /// <summary>
        /// Sends the sync request directly through the adapter, with request number zero, so it is
        /// not cached in the send container. The header's BattleProgress keeps the value left by
        /// the last reply.
        /// </summary>
        public void SendBattleEnvSyncRequest()
        {
            if (_sendAdapter == null) return;
            _requestReturnDataHeader.ServerRequestNo = ServerRequestNoNull;
            _requestReturnDataHeader.DataID = CommunicationDataID.SyncBattleEnv_Request;
            _sendAdapter.AddSendData(CreateDummyCommunicationData(_requestReturnDataHeader));
        }

        /// <summary>
        /// Meant to be polled. It returns true only once a SyncBattleEnv reply has arrived, after
        /// loading the environment from its body and adopting its progress as this client's
        /// progress.
        /// </summary>
        public bool WaitSyncBattleEnv()
        {
            if (_receiveAdapter == null) return false;
            CommunicationDataContainer container = _receiveAdapter.GetReceivedDatas();
            if (container == null) return false;

            for (int i = 0; i < container.GetDataCount(); i++)
            {
                CommunicationData data = container.GetData(i);
                if (data == null) continue;
                CommunicationDataHeader header = data.GetHeader();
                if (header.DataID == CommunicationDataID.SyncBattleEnv_Reply)
                {
                    _battleEnv.Deserialize(data.GetBody().ToArray());
                    _battleProgress = header.BattleProgress;
                    _receiveAdapter.RemoveData(header.DataID);
                    return true;
                }
            }
            return false;
        }

        // Private helper methods
        private void RegisterReceivedData(CommunicationData data)
        {
            CommunicationDataHeader header = data.GetHeader();
            // Data without a request number cannot be looked up later, so it is not stored. A
            // number already present is also skipped, which keeps one entry per number.
            if (header.ServerRequestNo == ServerRequestNoNull) return;
            if (_receiveDataContainer.GetDataByServerRequestNo(header.ServerRequestNo) != null) return;
            _receiveDataContainer.PushBack(data);
        }

        /// <summary>
        /// Sends the data and caches it when it has a request number not seen before. This cache is
        /// what the duplicate checks and GetReturnDataAgain read from. The method returns true on
        /// every path.
        /// </summary>
        private bool ReturnToServer(CommunicationData data)
        {
            if (data == null || _sendAdapter == null) return true;

            _sendAdapter.AddSendData(data);
            CommunicationDataHeader header = data.GetHeader();
            // A reply rebuilt by GetReturnDataAgain carries a number that is already cached, so it
            // is sent but not stored again.
            if (header.ServerRequestNo != ServerRequestNoNull &&
                _sendDataContainer.GetDataByServerRequestNo(header.ServerRequestNo) == null)
            {
                _sendDataContainer.PushBack(data);
            }
            return true;
        }

        /// <summary>
        /// Maps each request ID to its matching reply ID. Any ID not listed, including reply IDs,
        /// is returned unchanged.
        /// </summary>
        private static CommunicationDataID GetReplyDataID(CommunicationDataID receivedID)
        {
            return receivedID switch
            {
                CommunicationDataID.Setup_Request => CommunicationDataID.Setup_Reply,
                CommunicationDataID.PokeChangeAfterFirstPokeIn_Request => CommunicationDataID.PokeChangeAfterFirstPokeIn_Reply,
                CommunicationDataID.SelectAction_Request => CommunicationDataID.SelectAction_Reply,
                CommunicationDataID.SelectChangeOrEscape_Request => CommunicationDataID.SelectChangeOrEscape_Reply,
                CommunicationDataID.SelectCoverPoke_Request => CommunicationDataID.SelectCoverPoke_Reply,
                CommunicationDataID.SelectChangePoke_Request => CommunicationDataID.SelectChangePoke_Reply,
                CommunicationDataID.ConfirmCounterPokeChange_Request => CommunicationDataID.ConfirmCounterPokeChange_Reply,
                CommunicationDataID.ServerCommandFirstBattleIn_Request => CommunicationDataID.ServerCommandFirstBattleIn_Reply,
                CommunicationDataID.ServerCommandPokeChangeAfterFirstPokeIn_Request => CommunicationDataID.ServerCommandPokeChangeAfterFirstPokeIn_Reply,
                CommunicationDataID.ServerCommandAfterActionSelect_Request => CommunicationDataID.ServerCommandAfterActionSelect_Reply,
                CommunicationDataID.ServerCommandAfterCoverPokeSelect_Request => CommunicationDataID.ServerCommandAfterCoverPokeSelect_Reply,
                CommunicationDataID.ServerCommandAfterInterruptPokeChange_Request => CommunicationDataID.ServerCommandAfterInterruptPokeChange_Reply,
                CommunicationDataID.ServerCommandEscapeByChangeOrEscape_Request => CommunicationDataID.ServerCommandEscapeByChangeOrEscape_Reply,
                CommunicationDataID.ServerCommandIntrudePokeIn_Request => CommunicationDataID.ServerCommandIntrudePokeIn_Reply,
                CommunicationDataID.NotifyTimeUp_Request => CommunicationDataID.NotifyTimeUp_Reply,
                CommunicationDataID.ExitWildWin_Request => CommunicationDataID.ExitWildWin_Reply,
                CommunicationDataID.ExitWildLose_Request => CommunicationDataID.ExitWildLose_Reply,
                CommunicationDataID.ExitWildForce_Request => CommunicationDataID.ExitWildForce_Reply,
                CommunicationDataID.ExitComm_Request => CommunicationDataID.ExitComm_Reply,
                CommunicationDataID.ExitNPC_Request => CommunicationDataID.ExitNPC_Reply,
                CommunicationDataID.ExitBattleSpotTrainer_Request => CommunicationDataID.ExitBattleSpotTrainer_Reply,
                CommunicationDataID.ExitFadeOut_Request => CommunicationDataID.ExitFadeOut_Reply,
                CommunicationDataID.QuitBattle_Request => CommunicationDataID.QuitBattle_Reply,
                CommunicationDataID.SendLatestReply_Request => CommunicationDataID.SendLatestReply_Reply,
                CommunicationDataID.SendClientLimitTime_Request => CommunicationDataID.SendClientLimitTime_Reply,
                CommunicationDataID.SyncClientLimitTime_Request => CommunicationDataID.SyncClientLimitTime_Reply,
                _ => receivedID
            };
        }

        private static CommunicationData CreateDummyCommunicationData(CommunicationDataHeader header)
        {
            // Builds a reply with a null body. The header is passed by the caller, so its fields
            // are whatever were set at the time of the call.
            return new CommunicationData(header, (byte[])null);
        }

        /// <summary>
        /// With no reply on record, it returns an empty reply with request number zero, which is
        /// not cached. Otherwise it copies the latest reply's body, request number and progress
        /// under the reply ID already set for the current request.
        /// </summary>
        private CommunicationData GetReturnDataAgain()
        {
            CommunicationData latestData = _sendDataContainer.GetLatestData();
            if (latestData == null)
            {
                _requestReturnDataHeader.ServerRequestNo = ServerRequestNoNull;
                return CreateDummyCommunicationData(_requestReturnDataHeader);
            }
            CommunicationDataHeader header = latestData.GetHeader();
            _requestReturnDataHeader.ServerRequestNo = header.ServerRequestNo;
            _requestReturnDataHeader.BattleProgress = header.BattleProgress;
            return new CommunicationData(_requestReturnDataHeader, latestData.GetBody().ToArray());
        }

        /// <summary>
        /// Accepts a command only if its progress is exactly one above ours: with progress 4, a
        /// command at 5 passes and one at 6 fails. The first failure disables further checks and
        /// notifies the main module once.
        /// </summary>
        private void CheckServerCommandRightfulness(CommunicationData data)
        {
            if (_cmdCheckServer == null || !_cmdCheckEnable) return;
            if (data.GetHeader().BattleProgress != _battleProgress + 1)
            {
                _cmdCheckEnable = false;
                _mainModule.NotifyCmdCheckError();
            }
        }

        /// <summary>
        /// Saves the current times, overwrites them from the body when the body holds at least five
        /// 16-bit values, and then compares the new times with the saved ones.
        /// </summary>
        private void SyncClientLimitTime(CommunicationData data)
        {
            ushort[] oldTimes = new ushort[5];
            Array.Copy(_syncClientLimitTime, oldTimes, _syncClientLimitTime.Length);

            ReadOnlySpan<byte> body = data.GetBody();
            // At least 10 bytes are needed for five 16-bit values. A shorter body leaves the times
            // unchanged, so none of the comparisons below can trigger.
            if (body.Length >= _syncClientLimitTime.Length * 2)
            {
                // The bytes are reinterpreted in the machine's native byte order, with no
                // conversion.
                ReadOnlySpan<ushort> shorts = MemoryMarshal.Cast<byte, ushort>(body);
                for (int i = 0; i < _syncClientLimitTime.Length && i < shorts.Length; i++)
                    _syncClientLimitTime[i] = shorts[i];

                if (_cmdCheckServer != null)
                {
                    _cmdCheckServer.CMDCHECK_RestoreClientLimitTime();
                }
            }

            bool isMatched = false;
            // A change to this client's own time counts as a match, whether it went up or down.
            if (_syncClientLimitTime[_clientID] != oldTimes[_clientID])
                isMatched = true;

            for (int i = 0; i < 5; i++)
            {
                if (i == _clientID) continue;
                if (!_battleEnv.GetBattleEnvUtil().IsExistClient((byte)i)) continue;
                // For other clients, only slots the environment reports as existing are compared,
                // and only an increase counts. For example, 300 becoming 280 passes, while 300
                // becoming 310 triggers the notice.
                if (oldTimes[i] < _syncClientLimitTime[i])
                {
                    isMatched = true;
                    break;
                }
            }

            // Each match sends a notice and disables the command check, even when the check was
            // already off.
            if (isMatched)
            {
                _mainModule.NotifyCmdCheckError();
                _cmdCheckEnable = false;
            }
        }

        /// <summary>
        /// Both request and reply forms of every server command ID count here. These IDs are routed
        /// to the command path, and the request path skips them.
        /// </summary>
        private static bool IsServerCommand(CommunicationDataID dataID)
        {
            return dataID switch
            {
                CommunicationDataID.ServerCommandFirstBattleIn_Request or
                CommunicationDataID.ServerCommandFirstBattleIn_Reply or
                CommunicationDataID.ServerCommandPokeChangeAfterFirstPokeIn_Request or
                CommunicationDataID.ServerCommandPokeChangeAfterFirstPokeIn_Reply or
                CommunicationDataID.ServerCommandAfterActionSelect_Request or
                CommunicationDataID.ServerCommandAfterActionSelect_Reply or
                CommunicationDataID.ServerCommandAfterCoverPokeSelect_Request or
                CommunicationDataID.ServerCommandAfterCoverPokeSelect_Reply or
                CommunicationDataID.ServerCommandAfterInterruptPokeChange_Request or
                CommunicationDataID.ServerCommandAfterInterruptPokeChange_Reply or
                CommunicationDataID.ServerCommandEscapeByChangeOrEscape_Request or
                CommunicationDataID.ServerCommandEscapeByChangeOrEscape_Reply or
                CommunicationDataID.ServerCommandIntrudePokeIn_Request or
                CommunicationDataID.ServerCommandIntrudePokeIn_Reply => true,
                _ => false
            };
        }

        /// <summary>
        /// Only reply IDs are listed. The command path tests the mapped reply ID, so this decides
        /// whether it adopts the command's progress.
        /// </summary>
        private static bool IsServerCommandReply(CommunicationDataID dataID)
        {
            return dataID switch
            {
                CommunicationDataID.ServerCommandFirstBattleIn_Reply or
                CommunicationDataID.ServerCommandPokeChangeAfterFirstPokeIn_Reply or
                CommunicationDataID.ServerCommandAfterActionSelect_Reply or
                CommunicationDataID.ServerCommandAfterCoverPokeSelect_Reply or
                CommunicationDataID.ServerCommandAfterInterruptPokeChange_Reply or
                CommunicationDataID.ServerCommandEscapeByChangeOrEscape_Reply or
                CommunicationDataID.ServerCommandIntrudePokeIn_Reply => true,
                _ => false
            };
        }
    }
}
