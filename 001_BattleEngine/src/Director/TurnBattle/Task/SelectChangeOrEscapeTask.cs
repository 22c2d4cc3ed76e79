/*
 * Asks the player whether to switch or to run when a PokeCover interrupt arises; step 0 sends
 * SelectChangeOrEscape and step 1 waits for all replies. Choosing to switch goes straight to
 * SelectCoverPokeTask. Otherwise, steps 2 and 3 send the escape server command and wait for it.
 * The task then reserves ExitFadeOutTask if the escape worked, or SelectCoverPokeTask if it did
 * not. ServerCommandAfterActionSelectTask reserves this task only for wild single battles.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// 選択交代・逃げる
/// </summary>
public class SelectChangeOrEscapeTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public int Dummy;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("SelectChangeOrEscape");

    public SelectChangeOrEscapeTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    { }

    private ServerRequestResult _requestResult;

    public override ProcessResult Process()
    {
        switch (GetProgress())
        {
            case 0:
                SendChangeOrEscapeRequest();
                IncrementProgress();

                // Returns Continue rather than Break after sending; the wait in step 1 still polls
                // until the replies arrive.
                return ProcessResult.Continue;

            case 1:
                if (WaitReply())
                {
                    // Read before step 2 overwrites _requestResult, because this lookup uses the
                    // first request's number.
                    if (IsChangeSelected())
                    {
                        ReserveNextProcess_SelectCoverPoke();
                        return ProcessResult.Terminate;
                    }
                    IncrementProgress();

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
                    if (IsEscapeSucceeded())
                    {
                        ReserveNextProcess_ExitFadeOut();
                        return ProcessResult.Terminate;
                    }

                    // A failed escape still needs a replacement, so the flow goes on to cover
                    // selection.
                    ReserveNextProcess_SelectCoverPoke();
                    return ProcessResult.Terminate;
                }
                break;

            default:
                return ProcessResult.Terminate;
        }

        return ProcessResult.Break;
    }

    private void SendChangeOrEscapeRequest()
    {
        _requestResult = GetServer().SendRequest( CommunicationDataID.SelectChangeOrEscape_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private bool IsChangeSelected()
    {
        // @note プレイヤー相手ではないのでクライアントIDはプレイヤー固定
        var playerClientId = GetMainModule().GetPlayerClientID();

        return GetServer().IsChangeSelectedInReplyData(_requestResult.ServerRequestNo, playerClientId);
    }

    private void SendServerCommandRequest()
    {
        _requestResult = GetServer().SendRequest( CommunicationDataID.ServerCommandEscapeByChangeOrEscape_Request );
    }

    private bool IsEscapeSucceeded()
    {
        // Taken from the result of the escape server-command request, since step 2 replaced
        // _requestResult.
        return _requestResult.IsEscapeSucceeded;
    }

    private void ReserveNextProcess_SelectCoverPoke()
    {
        var description = new SelectCoverPokeTask.Description();
        var nextTask = new SelectCoverPokeTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

    private void ReserveNextProcess_ExitFadeOut()
    {
        var description = new ExitFadeOutTask.Description();
        var nextTask = new ExitFadeOutTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }
}
