/*
 * Tells the clients that the time limit has run out, then ends the battle flow. Step 0 sends
 * NotifyTimeUp, and step 1 polls until all replies arrive. It then reports the battle result, has
 * the server store it, and reserves the task that follows from that result. SelectActionTask
 * reserves this task when either of its time-limit checks trips.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// 制限時間切れ通知
/// </summary>
public class NotifyTimeUpTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public int Dummy;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("NotifyTimeUp");

    public NotifyTimeUpTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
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
                    // The order is the same as in the other ending paths: the result is notified
                    // first, then SetBattleResult stores it, and only after that does
                    // ReserveNextProcessByBattleResult pick the successor.
                    NotifyBattleResult();

                    // リザルトの取り出し
                    GetServer().SetBattleResult();

                    ReserveNextProcessByBattleResult();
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
        _requestResult = GetServer().SendRequest( CommunicationDataID.NotifyTimeUp_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

}
