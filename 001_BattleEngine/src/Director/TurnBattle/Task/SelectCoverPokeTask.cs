/*
 * Collects the cover Poke choice and forwards it as a ClientInstruction to
 * ServerCommandAfterCoverPokeSelectTask. Step 0 sends SelectCoverPoke to every client, and step 1
 * waits for all replies. When Irekae_IsNeedConfirm holds, steps 2 and 3 also send a confirmation
 * request to the player client alone and wait for its reply. The two requests are kept in separate
 * fields so the final instruction can merge replies from both. A field whose request was never
 * sent keeps its default value and is skipped.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// カバーポケ選択
/// </summary>
public class SelectCoverPokeTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public int Dummy;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("SelectCoverPoke");

    public SelectCoverPokeTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    { }

    /// <summary>
    /// Both fields stay at their default until their request is sent.
    /// ReserveNextProcess_ServerCommand treats a ServerRequestNo of 0 as a request that was not
    /// sent.
    /// </summary>
    private ServerRequestResult _requestResultSelectCoverDaldedor;
    private ServerRequestResult _requestResultConfirmCounterPokeChange;

    public override ProcessResult Process()
    {
        switch (GetProgress())
        {
            case 0:
                SendSelectCoverDaldedorRequest();
                IncrementProgress();
                break;

            case 1:
                if (WaitSelectCoverDaldedorReply())
                {
                    if (Irekae_IsNeedConfirm())
                    {
                        // 相手へ問い合わせる必要がある
                        IncrementProgress();
                        return ProcessResult.Continue;
                    }

                    ReserveNextProcess_ServerCommand();
                    return ProcessResult.Terminate;
                }
                break;

            case 2:
                SendConfirmCounterPokeChangeRequest();
                IncrementProgress();

                // Returns Continue rather than Break after sending; step 3 does the polling.
                return ProcessResult.Continue;

            case 3:
                if (WaitConfirmCounterPokeChangeReply())
                {
                    ReserveNextProcess_ServerCommand();
                    return ProcessResult.Terminate;
                }
                break;

            default:
                return ProcessResult.Terminate;
        }

        return ProcessResult.Break;
    }

    private void SendSelectCoverDaldedorRequest()
    {
        _requestResultSelectCoverDaldedor = GetServer().SendRequest( CommunicationDataID.SelectCoverPoke_Request );
    }

    private bool WaitSelectCoverDaldedorReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResultSelectCoverDaldedor.ServerRequestNo);
    }

    /// <summary>
    /// Returns true only when all of these hold: the rule is an Irekae mode, the server has a
    /// battle driver, its change request exists, there is no entry at index 0, and the player's
    /// party has at least two living members. Example: an entry only at index 1 with three living
    /// members gives true, while the same request with one living member gives false.
    /// </summary>
    private bool Irekae_IsNeedConfirm()
    {
        var rule = GetBattleEnv().GetRule();
        if (GetMainModule().IsIrekaeMode(rule))
        {
            var driver = GetServer().GetBattleDriver();
            if (driver != null)
            {
                var pokeChangeRequest = driver.GetPokeChangeRequest();
                if (pokeChangeRequest != null && pokeChangeRequest.IsExist())
                {
                    // An entry at index 0 ends the check with false before the party is looked at.
                    if (pokeChangeRequest.IsExist(0))
                    {
                        return false;
                    }

                    // 交代できる控えがいない => 不要
                    var partyData = GetBattleEnv().GetPokeCon().GetPartyData(GetMainModule().GetPlayerClientID());
                    if (partyData.GetAliveMemberCount() < 2)
                    {
                        return false;
                    }

                    return true;
                }
            }
        }

        return false;
    }

    private void SendConfirmCounterPokeChangeRequest()
    {
        // The enemy's incoming Poke ID is read from the SelectCoverPoke replies, so this step
        // relies on step 1 having completed.
        var pokeID = Irekae_GetEnemyPutPokeID();

        GetServer().GetServerRequestGenerator().SetSendData_ConfirmCounterPokeChange(pokeID);
        // Sent to the player client alone, so the matching wait uses WaitReceiveReply for that
        // client instead of waiting on all clients.
        _requestResultConfirmCounterPokeChange = GetServer().SendRequestAlone( CommunicationDataID.ConfirmCounterPokeChange_Request, GetMainModule().GetPlayerClientID() );
    }

    private uint Irekae_GetEnemyPutPokeID()
    {
        return GetServer().GetEnemyPutPokeIDFromReplyData(_requestResultSelectCoverDaldedor.ServerRequestNo, 1);
    }

    private bool WaitConfirmCounterPokeChangeReply()
    {
        var receiveClientID = GetMainModule().GetPlayerClientID();
        return GetServer().WaitReceiveReply(_requestResultConfirmCounterPokeChange.ServerRequestNo, receiveClientID);
    }

    private void ReserveNextProcess_ServerCommand()
    {
        // リクエスト結果からClientInstructionを作成する
        ClientInstruction clientInstruction = new ClientInstruction();
        // Replies from both rounds go into the same instruction. The cover selection from all
        // clients comes first, then the confirmation reply, which is read for the player client
        // only.
        if (_requestResultSelectCoverDaldedor.ServerRequestNo != 0)
        {
            GetServer().GetOutClientInstructionFromUnProcessedReplyData(clientInstruction, _requestResultSelectCoverDaldedor.ServerRequestNo);
        }

        if (_requestResultConfirmCounterPokeChange.ServerRequestNo != 0)
        {
            var playerClientId = GetMainModule().GetPlayerClientID();
            GetServer().GetOutClientInstructionFromUnProcessedReplyData(clientInstruction, _requestResultConfirmCounterPokeChange.ServerRequestNo, playerClientId);
        }

        var description = new ServerCommandAfterCoverPokeSelectTask.Description()
        {
            ClientInstruction = clientInstruction
        };
        var nextTask = new ServerCommandAfterCoverPokeSelectTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }
}
