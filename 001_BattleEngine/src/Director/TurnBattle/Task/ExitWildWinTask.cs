/*
 * Exit step for a wild battle whose stored result is Win. Step 0 sends the ExitWildWin request;
 * step 1 checks on each Process call until all replies to that request number are in. It then
 * reserves ExitFadeOutTask and terminates.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task
{
    /// <summary>
    /// 野生戦勝利退出
    /// </summary>
    public class ExitWildWinTask : TurnBattleTaskProcess
    {
        public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ExitWildWin");

        /// <summary>
        /// Set by SendRequest and read by WaitReply, which ties the wait to the request that was
        /// sent.
        /// </summary>
        private ServerRequestResult _requestResult;

        public struct Description
        {
            public int Dummy;
        }

        /// <summary>
        /// Nothing in the description is used; the base gets only the ID and the shared data.
        /// </summary>
        public ExitWildWinTask(DirectorSharedData sharedData, in Description description)
            : base(TaskID, sharedData)
        {
        }

        public override ProcessResult Process()
        {
            switch (GetProgress())
            {
                case 0: {
                        SendRequest();
                        // Progress goes up right after the send, so the request is issued once.
                        IncrementProgress();
                    }
                    break;
                case 1: {
                        // Until every reply is in, the method returns Break and tries this step
                        // again next call.
                        if (WaitReply())
                        {
                            ReserveNextProcess_ExitFadeOut();
                            return ProcessResult.Terminate;
                        }
                    }
                    break;
                default: {
                        // Progress past 1 terminates the task.
                        return ProcessResult.Terminate;
                    }
            }

            return ProcessResult.Break;
        }

        private void SendRequest()
        {
            _requestResult = GetServer().SendRequest(CommunicationDataID.ExitWildWin_Request);
        }

        private bool WaitReply()
        {
            return GetServer().WaitAllReceiveReply(_requestResult.ServerRequestNo);
        }

        private void ReserveNextProcess_ExitFadeOut()
        {
            ExitFadeOutTask.Description description = new ExitFadeOutTask.Description()
            {
            };
            ExitFadeOutTask destTask = new ExitFadeOutTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }
    }
}
