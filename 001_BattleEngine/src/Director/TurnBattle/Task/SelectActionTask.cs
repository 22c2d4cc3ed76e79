/*
 * Runs the action-selection phase of a turn. It checks the per-client time limit, sends
 * SelectAction, waits for every reply, and checks the overall game time limit. Finally it hands
 * the replies to ServerCommandAfterActionSelectTask as a ClientInstruction. If either limit check
 * trips, NotifyTimeUpTask is reserved instead and the selection is not forwarded. The client check
 * happens before any request is sent; the game check happens only after the replies arrive.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// アクション選択
/// </summary>
public class SelectActionTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public int Dummy;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("SelectAction");

    public SelectActionTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    { }

    private ServerRequestResult _requestResult;

    public override ProcessResult Process()
    {
        switch (GetProgress())
        {
            case 0:
                // Checked before sending, so a client already out of time never receives a
                // selection request.
                if (GetServer().IsClientLimitTimeOver())
                {
                    ReserveNextProcess_NotifyTimeUp();
                    return ProcessResult.Terminate;
                }
                IncrementProgress();
                return ProcessResult.Continue;

            case 1:
                SendRequest();
                IncrementProgress();
                break;

            case 2:
                if (WaitReply())
                {
                    IncrementProgress();
                    return ProcessResult.Continue;
                }
                break;

            case 3:
                // Checked after the replies arrive, so time spent choosing can still end the game.
                // In that case the collected replies are never turned into a ClientInstruction.
                if (GetMainModule().CheckGameLimitTimeOver())
                {
                    ReserveNextProcess_NotifyTimeUp();
                    return ProcessResult.Terminate;
                }
                ReserveNextProcess_ServerCommand();
                return ProcessResult.Terminate;

            default:
                return ProcessResult.Terminate;
        }

        return ProcessResult.Break;
    }

    private void SendRequest()
    {
        _requestResult = GetServer().SendRequest( CommunicationDataID.SelectAction_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private void ReserveNextProcess_NotifyTimeUp()
    {
        var description = new NotifyTimeUpTask.Description();
        var nextTask = new NotifyTimeUpTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

    private void ReserveNextProcess_ServerCommand()
    {
        // リクエスト結果からClientInstructionを作成する
        ClientInstruction clientInstruction = new ClientInstruction();
        // Fills the instruction from the SelectAction replies still marked unprocessed, keyed by
        // the request number saved in SendRequest.
        GetServer().GetOutClientInstructionFromUnProcessedReplyData(clientInstruction, _requestResult.ServerRequestNo);
        
        var description = new ServerCommandAfterActionSelectTask.Description()
        {
            ClientInstruction = clientInstruction
        };
        var nextTask = new ServerCommandAfterActionSelectTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

}
