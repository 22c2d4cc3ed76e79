/*
 * Applies the actions chosen in SelectActionTask. It restores them on the server from the
 * ClientInstruction, sends the after-action-select server command, and waits for all replies. It
 * then branches on the interrupt code the server returns. A level-up repeats this task; PokeCover
 * goes to SelectChangeOrEscapeTask or SelectCoverPokeTask; a forced switch goes to
 * InterruptPokeChangeTask; and the quit codes either record a result or fade out.
 */
using BattleEngine.Adapter;
using BattleEngine.Core.Types;
using BattleEngine.Section;

namespace BattleEngine.Director.TurnBattle.Task;

/// <summary>
/// アクション選択後の各種処理
/// </summary>
public class ServerCommandAfterActionSelectTask : TurnBattleTaskProcess
{
    public struct Description
    {
        public ClientInstruction ClientInstruction;
    }

    public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ServerCommandAfterActionSelect");

    /// <summary>
    /// Copied in the constructor; its ClientInstruction is used only once, in SendRequest.
    /// </summary>
    private readonly Description _description;
    private ServerRequestResult _requestResult;

    public ServerCommandAfterActionSelectTask(DirectorSharedData sharedData, in Description description) : base(TaskID, sharedData)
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
        // Runs before SendRequest so the restored actions are in place when the server-command
        // request goes out.
        GetServer().RestoreActionData(_description.ClientInstruction);
        _requestResult = GetServer().SendRequest( CommunicationDataID.ServerCommandAfterActionSelect_Request );
    }

    private bool WaitReply()
    {
        return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
    }

    private void ReserveNextProcess()
    {
        switch (_requestResult.InterruptCode)
        {
            // No interrupt means no task is reserved, so the flow gets no successor from here.
            case InterruptCode.None:                                                                break;
            // LevelUp reserves another copy of this task with a default Description, so that round
            // carries no ClientInstruction from the selection.
            case InterruptCode.LevelUp:             ReserveNextProcess_ServerCommand();             break;
            case InterruptCode.PokeCover:
                if (IsPokeCoverEscapeMode())
                {
                    ReserveNextProcess_SelectChangeOrEscape();
                }
                else
                {
                    ReserveNextProcess_SelectCoverPoke();
                }
                break;
            case InterruptCode.PokeChange:          ReserveNextProcess_InterruptPokeChange();       break;
            // QuitShowdown notifies through the base NotifyBattleResult, while QuitTurnover
            // reports ForceQuit with the TurnOver cause. Both then store the result and reserve by
            // it in the same order.
            case InterruptCode.QuitShowdown:
                NotifyBattleResult();

                // リザルトの取り出し
                GetServer().SetBattleResult();

                ReserveNextProcessByBattleResult();

                break;
            case InterruptCode.QuitTurnover:
                GetMainModule().NotifyBattleResult(BattleResult.ForceQuit, ResultCause.TurnOver);

                // リザルトの取り出し
                GetServer().SetBattleResult();

                ReserveNextProcessByBattleResult();

                break;
            // QuitEscape and any code not listed both go to ExitFadeOutTask.
            case InterruptCode.QuitEscape:          ReserveNextProcess_ExitFadeOut();               break;
            default:                                ReserveNextProcess_ExitFadeOut();               break;
        }
    }

    /// <summary>
    /// True only for a wild opponent under the Single rule when the driver's change request has an
    /// entry at index 0. Every other case leads to plain cover selection.
    /// </summary>
    private bool IsPokeCoverEscapeMode()
    {
        if (GetMainModule().GetCompetitor() == BattleCompetitor.Wild)
        {
            var rule = GetBattleEnv().GetRule();
            if (rule == BattleRule.Single)
            {
                var driver = GetServer().GetBattleDriver();
                var pokeChangeRequest = driver.GetPokeChangeRequest();
                return pokeChangeRequest != null && pokeChangeRequest.IsExist(0);
            }
        }
        return false;
    }

    private void ReserveNextProcess_ServerCommand()
    {
        var description = new ServerCommandAfterActionSelectTask.Description();
        var nextTask = new ServerCommandAfterActionSelectTask(GetSharedData(), in description);
        ReserveNextProcess(nextTask);
    }

    private void ReserveNextProcess_SelectChangeOrEscape()
    {
        var description = new SelectChangeOrEscapeTask.Description();
        var nextTask = new SelectChangeOrEscapeTask(GetSharedData(), in description);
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
