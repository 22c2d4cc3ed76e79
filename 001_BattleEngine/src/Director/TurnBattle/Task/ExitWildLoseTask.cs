/*
 * Exit step for a wild battle whose stored result is Lose or Draw. It sends the ExitWildLose
 * request, then checks on each Process call until every reply for that request number has arrived.
 * It then reserves an ExitFadeOutTask and terminates.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task
{
    /// <summary>
    /// 野生戦敗北退出
    /// </summary>
    public class ExitWildLoseTask : TurnBattleTaskProcess
    {
        public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ExitWildLose");

        /// <summary>
        /// The request number kept from step 0 is what step 1 waits on.
        /// </summary>
        private ServerRequestResult _requestResult;

        public struct Description
        {
            public int Dummy;
        }

        /// <summary>
        /// The description is accepted but unused; only the task ID and the shared data go to the
        /// base.
        /// </summary>
        public ExitWildLoseTask(DirectorSharedData sharedData, in Description description)
            : base(TaskID, sharedData)
        {
        }

        public override ProcessResult Process()
        {
            switch (GetProgress())
            {
                case 0: {
                        SendRequest();
                        // Moving progress on right after the send keeps the request from being
                        // repeated.
                        IncrementProgress();
                    }
                    break;
                case 1: {
                        // A missing reply makes this call return Break, and the check runs again
                        // on the next one.
                        if (WaitReply())
                        {
                            ReserveNextProcess_ExitFadeOut();
                            return ProcessResult.Terminate;
                        }
                    }
                    break;
                default: {
                        // Any progress above 1 simply ends the task.
                        return ProcessResult.Terminate;
                    }
            }

            return ProcessResult.Break;
        }

        private void SendRequest()
        {
            _requestResult = GetServer().SendRequest(
                CommunicationDataID.ExitWildLose_Request);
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
