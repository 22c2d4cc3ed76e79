/*
 * Exit step for battles against the Trainer competitor kind, chosen whatever the result. It sends
 * the ExitNPC request, checks on each Process call until all replies for that request number have
 * come back, then reserves ExitFadeOutTask and terminates.
 */
using BattleEngine.Adapter;

namespace BattleEngine.Director.TurnBattle.Task
{
    /// <summary>
    /// トレーナー戦終了処理
    /// </summary>
    public class ExitNPCTask : TurnBattleTaskProcess
    {
        public static readonly DirectorTaskID.Value TaskID = DirectorTaskID.FnvHash64("ExitNPC");

        /// <summary>
        /// Keeps the request number from the send so the wait in step 1 refers to the same request.
        /// </summary>
        private ServerRequestResult _requestResult;

        public struct Description
        {
            public int Dummy;
        }

        /// <summary>
        /// The empty description is ignored; only the ID and the shared data go to the base.
        /// </summary>
        public ExitNPCTask(DirectorSharedData sharedData, in Description description)
            : base(TaskID, sharedData)
        {
        }

        public override ProcessResult Process()
        {
            switch (GetProgress())
            {
                case 0: {
                        SendRequest();
                        // Raising progress right after the send stops a second send on the next
                        // call.
                        IncrementProgress();
                    }
                    break;
                case 1: {
                        // Each call where the replies are not all in returns Break and checks
                        // again next time.
                        if (WaitReply())
                        {
                            ReserveNextProcess_ExitFadeOut();
                            return ProcessResult.Terminate;
                        }
                    }
                    break;
                default: {
                        // Progress above 1 ends the task at once.
                        return ProcessResult.Terminate;
                    }
            }

            return ProcessResult.Break;
        }

        private void SendRequest()
        {
            _requestResult = GetServer().SendRequest(CommunicationDataID.ExitNPC_Request);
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
