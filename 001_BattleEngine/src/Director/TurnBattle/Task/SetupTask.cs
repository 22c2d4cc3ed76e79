/*
 * Starts a battle; step 0 sends Setup and step 1 waits for every reply. For the CaptureDemo
 * competitor, the task stops there, storing the battle result and reserving by it. Otherwise,
 * steps 3 and 4 send the first-send-out server command and wait. If the server then reports a
 * PokeChange interrupt, PokeChangeAfterFirstPokeInTask is reserved. _requestResult is reused, so
 * the interrupt check reads the second request's result.
 */
using BattleEngine.Adapter;
using BattleEngine.Core.Types;
using BattleEngine.Section;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// 戦闘前の各種設定
/// </summary>
public class SetupTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public int Dummy;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("Setup");

    public SetupTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    { }

    private ServerRequestResult _requestResult;

    public override ProcessResult Process()
    {
        switch (GetProgress())
        {
            case 0:
                SendSetupRequest();
                IncrementProgress();
                break;

            case 1:
                if (WaitReply())
                {
                    IncrementProgress();
                    return ProcessResult.Continue;
                }
                break;

            case 2:
                // In this path the result is stored and used without a NotifyBattleResult call
                // beforehand.
                if (GetMainModule().GetCompetitor() == BattleCompetitor.CaptureDemo)
                {
                    // デモ戦は初回の交代要求を回避する
                    GetServer().SetBattleResult();

                    ReserveNextProcessByBattleResult();
                    return ProcessResult.Terminate;
                }
                IncrementProgress();
                return ProcessResult.Continue;

            case 3:
                SendServerCommandRequest();
                IncrementProgress();
                break;

            case 4:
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

    private void SendSetupRequest()
    {
        _requestResult = GetServer().SendRequest( CommunicationDataID.Setup_Request );
    }

    private void SendServerCommandRequest()
    {
        _requestResult = GetServer().SendRequest( CommunicationDataID.ServerCommandFirstBattleIn_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private void ReserveNextProcess()
    {
        // Only PokeChange reserves a task; with any other code, nothing follows from here.
        switch (_requestResult.InterruptCode)
        {
            case InterruptCode.PokeChange:      ReserveNextProcess_PokeChange();    break;
        }
    }

    private void ReserveNextProcess_PokeChange()
    {
        var description = new PokeChangeAfterFirstPokeInTask.Description();
        var nextTask = new PokeChangeAfterFirstPokeInTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }
}
