/*
 * Drives a two-step exchange with the server for a forced switch. Step 0 sends the
 * SelectChangePoke request, and step 1 polls on each call until every reply has arrived. Once they
 * have, the unprocessed reply data becomes a ClientInstruction, and a
 * ServerCommandAfterInterruptPokeChangeTask is reserved to apply it. The base-class progress
 * counter picks the step, and _requestResult carries the request number from the send step to the
 * wait and reserve steps.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// 割り込み・強制交代
/// </summary>
public class InterruptPokeChangeTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public int Dummy;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("InterruptPokeChange");

    public InterruptPokeChangeTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    { }

    /// <summary>
    /// Set in step 0. Its ServerRequestNo is the key for both the wait and the reply lookup, so
    /// SendRequest must run before either of them.
    /// </summary>
    private ServerRequestResult _requestResult;

    public override ProcessResult Process()
    {
        switch (GetProgress())
        {
            case 0:
                SendRequest();
                IncrementProgress();
                break;

            case 1:
                if (WaitReply())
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

    private void SendRequest()
    {
        _requestResult = GetServer().SendRequest( CommunicationDataID.SelectChangePoke_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private void ReserveNextProcess_ServerCommand()
    {
        // 強制的に交代する
        ClientInstruction clientInstruction = new ClientInstruction();
        // Fills the new instruction from the replies to this request that have not yet been
        // consumed. The next task receives it through its Description.
        GetServer().GetOutClientInstructionFromUnProcessedReplyData(clientInstruction, _requestResult.ServerRequestNo);
        var description = new ServerCommandAfterInterruptPokeChangeTask.Description()
        {
            ClientInstruction = clientInstruction
        };
        var nextTask = new ServerCommandAfterInterruptPokeChangeTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

}
