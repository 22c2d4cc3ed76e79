/*
 * Applies the cover choice gathered by SelectCoverPokeTask. It restores the actions from the
 * ClientInstruction, sends the after-cover-select server command, waits for all replies, and
 * branches on the returned interrupt code. Another PokeCover loops back to SelectCoverPokeTask, a
 * forced switch goes to InterruptPokeChangeTask, a level-up reruns this task, and the three quit
 * codes end the battle or fade out. Codes not listed, None included, reserve nothing.
 */
using BattleEngine.Adapter;
using BattleEngine.Core.Types;
using BattleEngine.Section;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// カバーポケ選択後の各種処理
/// </summary>
public class ServerCommandAfterCoverPokeSelectTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public ClientInstruction ClientInstruction;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ServerCommandAfterCoverPokeSelect");

    private readonly Description _description;
    private ServerRequestResult _requestResult;

    public ServerCommandAfterCoverPokeSelectTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    {
        _description = description;
    }

    /// <inheritdoc/>
    public override ProcessResult Process()
    {
        // The switch covers only steps 0 and 1; any other progress value reaches the final return
        // of Break.
        switch (GetProgress())
        {
            case 0:
                SendRequest();
                IncrementProgress();
                break;

            case 1:
                if (WaitReply())
                {
                    ReserveNextProcess();
                    return ProcessResult.Terminate;
                }
                break;
        }

        return ProcessResult.Break;
    }

    private void SendRequest()
    {
        // Runs before the send so the server command sees the restored cover selection.
        GetServer().RestoreActionData(_description.ClientInstruction);
        _requestResult = GetServer().SendRequest( CommunicationDataID.ServerCommandAfterCoverPokeSelect_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private void ReserveNextProcess()
    {
        switch (_requestResult.InterruptCode)
        {
            case InterruptCode.PokeCover:           ReserveNextProcess_SelectCoverPoke();       break;
            case InterruptCode.PokeChange:          ReserveNextProcess_InterruptPokeChange();   break;
            // A level-up reruns this task with a default Description, so no ClientInstruction from
            // the earlier selection is passed on.
            case InterruptCode.LevelUp:             ReserveNextProcess_ServerCommand();         break;
            // QuitShowdown notifies through the base method, while QuitTurnover reports ForceQuit
            // with TurnOver. Both then store the server's result and reserve from it.
            case InterruptCode.QuitShowdown:
                NotifyBattleResult();

                // リザルトの取り出し
                GetServer().SetBattleResult();

                ReserveNextProcessByBattleResult();
                break;
            // QuitEscape goes to the fade-out exit.
            case InterruptCode.QuitEscape:          ReserveNextProcess_ExitFadeOut();           break;
            case InterruptCode.QuitTurnover:
                GetMainModule().NotifyBattleResult(BattleResult.ForceQuit, ResultCause.TurnOver);

                // リザルトの取り出し
                GetServer().SetBattleResult();

                ReserveNextProcessByBattleResult();
                break;
        }
    }

    private void ReserveNextProcess_SelectCoverPoke()
    {
        var description = new SelectCoverPokeTask.Description();
        var nextTask = new SelectCoverPokeTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

    private void ReserveNextProcess_InterruptPokeChange()
    {
        var description = new InterruptPokeChangeTask.Description();
        var nextTask = new InterruptPokeChangeTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

    private void ReserveNextProcess_ServerCommand()
    {
        var description = new ServerCommandAfterCoverPokeSelectTask.Description();
        var nextTask = new ServerCommandAfterCoverPokeSelectTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

    private void ReserveNextProcess_ExitFadeOut()
    {
        var description = new ExitFadeOutTask.Description();
        var nextTask = new ExitFadeOutTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

}
