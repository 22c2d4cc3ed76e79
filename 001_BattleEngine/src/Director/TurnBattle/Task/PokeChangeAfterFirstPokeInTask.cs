/*
 * Handles switching after the first send-out, in two request rounds. The first round asks the
 * clients for their choice with PokeChangeAfterFirstPokeIn. The second rebuilds the chosen actions
 * from those replies and sends the matching server-command request. Both rounds share
 * _requestResult, so the second send overwrites the first request number, and the final wait and
 * interrupt check refer to the server-command round. If that round reports another PokeChange
 * interrupt, the task reserves a fresh copy of itself, so switches can chain; any other code
 * reserves nothing.
 */
using BattleEngine.Adapter;
using BattleEngine.Section;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// 初回出場後の交代
/// </summary>
public class PokeChangeAfterFirstPokeInTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public int Dummy;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("PokeChangeAfterFirstPokeIn");

    public PokeChangeAfterFirstPokeInTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    { }

    private ServerRequestResult _requestResult;

    public override ProcessResult Process()
    {
        switch (GetProgress())
        {
            case 0:
                SendDaldedorSelectRequest();
                IncrementProgress();
                break;
            
            case 1:
                if (WaitReply())
                {
                    IncrementProgress();
                    // Returns Continue rather than Break once the selection replies are all in,
                    // moving straight to the server-command send.
                    return ProcessResult.Continue;
                }
                break;

            case 2:
                SendServerCommandRequest();
                IncrementProgress();
                break;
            
            case 3:
                if (WaitReply())
                {
                    ReserveNextProcess();
                    return ProcessResult.Terminate;
                }
                break;

            default:
                return ProcessResult.Terminate;
        }

        return ProcessResult.Break;
    }

    private void SendDaldedorSelectRequest()
    {
        _requestResult = GetServer().SendRequest( CommunicationDataID.PokeChangeAfterFirstPokeIn_Request );
    }

    private void SendServerCommandRequest()
    {
        // リクエスト結果からClientInstructionを作成する
        ClientInstruction clientInstruction = new ClientInstruction();
        // The replies must be read before the SendRequest below replaces _requestResult, because
        // this lookup is keyed on the first request's number.
        GetServer().GetOutClientInstructionFromUnProcessedReplyData(clientInstruction, _requestResult.ServerRequestNo);

        // ActionDataを復元する
        GetServer().RestoreActionData(clientInstruction);

        _requestResult = GetServer().SendRequest( CommunicationDataID.ServerCommandPokeChangeAfterFirstPokeIn_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private void ReserveNextProcess()
    {
        // Only PokeChange is handled. For None or any other code, no task is reserved here.
        switch (_requestResult.InterruptCode)
        {
            case InterruptCode.PokeChange:      ReserveNextProcess_PokeChange();    break;
        }
    }

    private void ReserveNextProcess_PokeChange()
    {
        var description = new Description();
        // Reserves another instance of this same task for the next switch, with an empty
        // Description.
        var nextTask = new PokeChangeAfterFirstPokeInTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

}
