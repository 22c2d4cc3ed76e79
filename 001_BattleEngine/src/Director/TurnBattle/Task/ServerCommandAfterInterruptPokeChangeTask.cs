/*
 * Applies a forced switch collected by InterruptPokeChangeTask. It restores the actions from the
 * ClientInstruction, sends the after-interrupt-change server command, waits for all replies, and
 * branches on the interrupt code. Another PokeChange returns to InterruptPokeChangeTask, LevelUp
 * reruns this task, and PokeCover goes to SelectCoverPokeTask. The quit codes record a result or
 * fade out; None and unlisted codes reserve nothing.
 */
using BattleEngine.Adapter;
using BattleEngine.Core.Types;
using BattleEngine.Section;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// 割り込み・強制交代要求後の各種処理
/// </summary>
public class ServerCommandAfterInterruptPokeChangeTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public ClientInstruction ClientInstruction;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ServerCommandAfterInterruptPokeChange");

    /// <summary>
    /// Holds the switch instruction built by InterruptPokeChangeTask; it is read once, in
    /// SendRequest.
    /// </summary>
    private readonly Description _description;
    private ServerRequestResult _requestResult;

    public ServerCommandAfterInterruptPokeChangeTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
    {
        _description = description;
    }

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
                    ReserveNextProcess();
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
        // Runs before the send so the server command works on the restored switch choice.
        GetServer().RestoreActionData(_description.ClientInstruction);
        _requestResult = GetServer().SendRequest( CommunicationDataID.ServerCommandAfterInterruptPokeChange_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private void ReserveNextProcess()
    {
        // There is no default branch here, so None and any unlisted code end the flow from this
        // task without a successor.
        switch (_requestResult.InterruptCode)
        {
            case InterruptCode.PokeChange:          ReserveNextProcess_InterruptPokeChange();   break;
            case InterruptCode.LevelUp:             ReserveNextProcess_ServerCommand();         break;
            case InterruptCode.PokeCover:           ReserveNextProcess_SelectCoverPoke();       break;
            // QuitShowdown and QuitTurnover differ only in how the result is reported. Both then
            // call SetBattleResult and ReserveNextProcessByBattleResult, in that order.
            case InterruptCode.QuitShowdown:
                NotifyBattleResult();

                // リザルトの取り出し
                GetServer().SetBattleResult();

                ReserveNextProcessByBattleResult();

                break;
            case InterruptCode.QuitEscape:          ReserveNextProcess_ExitFadeOut();           break;
            case InterruptCode.QuitTurnover:
                GetMainModule().NotifyBattleResult(BattleResult.ForceQuit, ResultCause.TurnOver);

                // リザルトの取り出し
                GetServer().SetBattleResult();

                ReserveNextProcessByBattleResult();
                break;
        }
    }

    private void ReserveNextProcess_ServerCommand()
    {
        // Reruns this task with a default Description, so that round restores no carried-over
        // ClientInstruction.
        var description = new ServerCommandAfterInterruptPokeChangeTask.Description();
        var nextTask = new ServerCommandAfterInterruptPokeChangeTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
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

    private void ReserveNextProcess_ExitFadeOut()
    {
        var description = new ExitFadeOutTask.Description();
        var nextTask = new ExitFadeOutTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }
}
