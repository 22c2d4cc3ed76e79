/*
 * Final exit step that every other exit task here reserves, and that TurnBattleTaskProcess uses as
 * its fallback. It sends the ExitFadeOut request, then checks on each call until every reply to
 * that request number has arrived. It then reserves a QuitBattleTask and terminates, so for
 * example a trainer battle runs ExitNPC, then ExitFadeOut, then QuitBattle.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task
{
    /// <summary>
    /// フェードアウトして終了
    /// </summary>
    public class ExitFadeOutTask : TurnBattleTaskProcess
    {
        public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ExitFadeOut");

        /// <summary>
        /// Filled when the request is sent and read while waiting, so step 0 must run before step
        /// 1.
        /// </summary>
        private ServerRequestResult _requestResult;

        public struct Description
        {
            public int Dummy;
        }

        public ExitFadeOutTask(DirectorSharedData sharedData, in Description description)
            : base(TaskID, sharedData)
        {
        }

        public override ProcessResult Process()
        {
            switch (GetProgress())
            {
                case 0: {
                        // The send happens once, because progress is raised right after it.
                        SendRequest();
                        IncrementProgress();
                    }
                    break;
                case 1: {
                        // Until the replies are complete this returns Break and the check repeats
                        // next call.
                        if (WaitReply())
                        {
                            ReserveNextProcess_QuitBattle();
                            return ProcessResult.Terminate;
                        }
                    }
                    break;
                // Progress past 1 simply terminates.
                default: {
                        return ProcessResult.Terminate;
                    }
            }

            return ProcessResult.Break;
        }

        private void SendRequest()
        {
            _requestResult = GetServer().SendRequest(CommunicationDataID.ExitFadeOut_Request);
        }

        private bool WaitReply()
        {
            return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
        }

        private void ReserveNextProcess_QuitBattle()
        {
            QuitBattleTask.Description description = new QuitBattleTask.Description()
            {
            };
            QuitBattleTask destTask = new QuitBattleTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }
    }
}
