/*
 * Exit step for a wild battle whose stored result is ForceQuit. Step 0 sends the ExitWildForce
 * request; step 1 checks on each Process call until all replies to that request number are in. It
 * then reserves an ExitFadeOutTask and terminates.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task
{
    /// <summary>
    /// 野生ポケモン戦強制中断退出
    /// </summary>
    public class ExitWildForceTask : TurnBattleTaskProcess
    {
        public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ExitWildForce");

        /// <summary>
        /// Saved in step 0 and read in step 1; reading it before the send would wait on an empty
        /// result.
        /// </summary>
        private ServerRequestResult _requestResult;

        public struct Description
        {
            public int Dummy;
        }

        /// <summary>
        /// The description's only field is never read; the base gets just the ID and the shared
        /// data.
        /// </summary>
        public ExitWildForceTask(DirectorSharedData sharedData, in Description description)
            : base(TaskID, sharedData)
        {
        }

        public override ProcessResult Process()
        {
            switch (GetProgress())
            {
                case 0: {
                        SendRequest();
                        // Progress is raised immediately, so the request is sent a single time.
                        IncrementProgress();
                    }
                    break;
                case 1: {
                        // When replies are still missing, control reaches the closing Break and
                        // this step repeats next call.
                        if (WaitReply())
                        {
                            ReserveNextProcess_ExitFadeOut();
                            return ProcessResult.Terminate;
                        }
                    }
                    break;
                default: {
                        // Progress beyond 1 terminates the task.
                        return ProcessResult.Terminate;
                    }
            }

            return ProcessResult.Break;
        }

        private void SendRequest()
        {
            _requestResult = GetServer().SendRequest(
                CommunicationDataID.ExitWildForce_Request);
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
