/*
 * Ends a battle against the Communication competitor kind. Step 0 sends the ExitComm request, and
 * step 1 checks on each Process call until all replies for that request number are in. It then
 * reserves an ExitFadeOutTask and terminates.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task
{
    /// <summary>
    /// 通信対戦終了
    /// </summary>
    public class ExitCommTask : TurnBattleTaskProcess
    {
        public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ExitComm");

        /// <summary>
        /// Holds the request number from step 0 so step 1 can wait on the same request.
        /// </summary>
        private ServerRequestResult _requestResult;

        public struct Description
        {
            public int Dummy;
        }

        /// <summary>
        /// The description is taken but not read; the base only gets the task ID and the shared
        /// data.
        /// </summary>
        public ExitCommTask(DirectorSharedData sharedData, in Description description)
            : base(TaskID, sharedData)
        {
        }

        public override ProcessResult Process()
        {
            switch (GetProgress())
            {
                case 0: {
                        SendRequest();
                        // Advancing straight after sending means a later call never sends the
                        // request again.
                        IncrementProgress();
                    }
                    break;
                case 1: {
                        // A false result drops to Break, so waiting costs one Process call per
                        // check.
                        if (WaitReply())
                        {
                            ReserveNextProcess_ExitFadeOut();
                            return ProcessResult.Terminate;
                        }
                    }
                    break;
                // Progress beyond 1 ends the task with nothing sent.
                default: {
                        return ProcessResult.Terminate;
                    }
            }

            return ProcessResult.Break;
        }

        private void SendRequest()
        {
            _requestResult = GetServer().SendRequest(CommunicationDataID.ExitComm_Request);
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
