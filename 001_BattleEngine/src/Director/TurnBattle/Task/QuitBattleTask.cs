/*
 * Sends a QuitBattle request and polls on each call until every client has replied, then
 * terminates. Unlike the other tasks here, it reserves no follow-up task and does not touch the
 * battle result.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// 戦闘終了要求
/// </summary>
public class QuitBattleTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public int Dummy;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("QuitBattle");

    public QuitBattleTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    { }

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
                    // Ends without reserving a next process.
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
        _requestResult = GetServer().SendRequest( CommunicationDataID.QuitBattle_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

}
