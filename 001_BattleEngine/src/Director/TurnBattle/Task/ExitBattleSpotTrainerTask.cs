/*
 * Exits a battle-facility battle in two steps. It sends the ExitBattleSpotTrainer request to the
 * server, then on later Process calls checks until every reply to that request number has arrived.
 * Once the replies are in, it reserves an ExitFadeOutTask and terminates.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task
{
    /// <summary>
    /// バトル施設での対戦から退出
    /// </summary>
    public class ExitBattleSpotTrainerTask : TurnBattleTaskProcess
    {
        public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ExitBattleSpotTrainer");

        /// <summary>
        /// Written in step 0 and read in step 1, so the request number is kept between Process
        /// calls.
        /// </summary>
        private ServerRequestResult _requestResult;

        public struct Description
        {
            public int Dummy;
        }

        /// <summary>
        /// Nothing from the description is used; only this task's ID and the shared data reach the
        /// base.
        /// </summary>
        public ExitBattleSpotTrainerTask(DirectorSharedData sharedData, in Description description)
            : base(TaskID, sharedData)
        {
        }

        public override ProcessResult Process()
        {
            switch (GetProgress())
            {
                case 0: {
                        SendRequest();
                        // Progress moves on right after the send, so the request goes out only
                        // once.
                        IncrementProgress();
                    }
                    break;
                case 1: {
                        // While replies are missing, the case breaks out to the final Break and
                        // step 1 runs again on the next call.
                        if (WaitReply())
                        {
                            ReserveNextProcess_ExitFadeOut();
                            return ProcessResult.Terminate;
                        }
                    }
                    break;
                // Any progress value past 1 just terminates.
                default: {
                        return ProcessResult.Terminate;
                    }
            }

            return ProcessResult.Break;
        }

        private void SendRequest()
        {
            _requestResult = GetServer().SendRequest(
                CommunicationDataID.ExitBattleSpotTrainer_Request);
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
