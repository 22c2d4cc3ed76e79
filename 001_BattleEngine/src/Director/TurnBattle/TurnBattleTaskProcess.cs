/*
 * Base class for turn-battle tasks that adds end-of-battle handling to DirectorTaskProcess.
 * NotifyBattleResult asks BattleResultJudge for the outcome and its cause and passes both to the
 * main module. ReserveNextProcessByBattleResult turns the competitor kind, and for wild battles
 * the stored result, into one exit task ID, then reserves a new task of that type. Each exit task
 * then reserves ExitFadeOutTask, which reserves QuitBattleTask, so a wild loss runs ExitWildLose,
 * then ExitFadeOut, then QuitBattle.
 */
using BattleEngine.Adapter;
using BattleEngine.Core;
using BattleEngine.Core.Types;

namespace BattleEngine.Director.TurnBattle
{
    /// <summary>
    /// ターンバトルフロー
    /// </summary>
    public class TurnBattleTaskProcess : DirectorTaskProcess
    {
        /// <summary>
        /// Protected, so only derived tasks can pass their own ID and the shared data to the base.
        /// </summary>
        protected TurnBattleTaskProcess(DirectorTaskID.Value taskID, DirectorSharedData sharedData) : base(taskID, sharedData)
        {
        }

        protected void NotifyBattleResult()
        {
            // バトル結果を調べる
            BattleResult result = BattleResultJudge.CheckBattleResult(GetMainModule(), GetBattleEnv(), out ResultCause cause);
            // The judged result goes to the main module; GetTaskIDByExitSwitch later reads a
            // result back from the main module instead of judging again.
            GetMainModule().NotifyBattleResult(result, cause);
        }

        protected void ReserveNextProcessByBattleResult()
        {
            // The choice is made first as an ID and then turned into a task, so these two methods
            // must be kept in step: an ID returned there with no branch here ends in ExitFadeOut.
            DirectorTaskID.Value taskIDToReserve = GetTaskIDByExitSwitch();

            if (taskIDToReserve == Task.ExitNPCTask.TaskID)
            {
                ReserveNextProcess_ExitNPCTask();
            }
            else if (taskIDToReserve == Task.ExitBattleSpotTrainerTask.TaskID)
            {
                ReserveNextProcess_ExitBattleSpotTrainer();
            }
            else if (taskIDToReserve == Task.ExitCommTask.TaskID)
            {
                ReserveNextProcess_ExitComm();
            }
            else if (taskIDToReserve == Task.ExitWildWinTask.TaskID)
            {
                ReserveNextProcess_ExitWildWin();
            }
            else if (taskIDToReserve == Task.ExitWildLoseTask.TaskID)
            {
                ReserveNextProcess_ExitWildLose();
            }
            else if (taskIDToReserve == Task.ExitWildForceTask.TaskID)
            {
                ReserveNextProcess_ExitWildForce();
            }
            else
            {
                // This fallback covers ExitFadeOutTask's own ID and any other ID.
                ReserveNextProcess_ExitFadeOut();
            }
        }

        private DirectorTaskID.Value GetTaskIDByExitSwitch()
        {
            // バトルレコードを調べる
            BattleResult result = GetMainModule().GetBattleResult();

            // Competitor kinds not listed below keep this default and leave through the fade-out
            // task.
            DirectorTaskID.Value taskIDToReserve = Task.ExitFadeOutTask.TaskID;
            BattleCompetitor competitor = GetMainModule().GetCompetitor();
            switch (competitor)
            {
                // Trainer battles use ExitNPCTask whatever the result.
                case BattleCompetitor.Trainer: {
                        taskIDToReserve = Task.ExitNPCTask.TaskID;
                    }
                    break;

                case BattleCompetitor.BattleFacility: {
                        taskIDToReserve = Task.ExitBattleSpotTrainerTask.TaskID;
                    }
                    break;

                case BattleCompetitor.Communication: {
                        taskIDToReserve = Task.ExitCommTask.TaskID;
                    }
                    break;

                case BattleCompetitor.Wild:
                {
                    // Win maps to ExitWildWinTask, Lose and Draw to ExitWildLoseTask, and
                    // ForceQuit to ExitWildForceTask; any other result keeps the ExitFadeOutTask
                    // default.
                    if (result == BattleResult.Win)
                    {
                        taskIDToReserve = Task.ExitWildWinTask.TaskID;
                    }
                    else if (result == BattleResult.Lose || result == BattleResult.Draw)
                    {
                        taskIDToReserve = Task.ExitWildLoseTask.TaskID;
                    }
                    else if (result == BattleResult.ForceQuit)
                    {
                        taskIDToReserve = Task.ExitWildForceTask.TaskID;
                    }
                }
                break;
            }
            return taskIDToReserve;
        }

        private void ReserveNextProcess_ExitWildWin()
        {
            // Each of these helpers builds an empty description, since the exit tasks take nothing
            // from it, and a new task on the same shared data.
            Task.ExitWildWinTask.Description description = new Task.ExitWildWinTask.Description()
            {
            };
            Task.ExitWildWinTask destTask = new Task.ExitWildWinTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }

        private void ReserveNextProcess_ExitWildLose()
        {
            Task.ExitWildLoseTask.Description description = new Task.ExitWildLoseTask.Description()
            {
            };
            Task.ExitWildLoseTask destTask = new Task.ExitWildLoseTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }

        private void ReserveNextProcess_ExitWildForce()
        {
            Task.ExitWildForceTask.Description description = new Task.ExitWildForceTask.Description()
            {
            };
            Task.ExitWildForceTask destTask = new Task.ExitWildForceTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }

        private void ReserveNextProcess_ExitNPCTask()
        {
            Task.ExitNPCTask.Description description = new Task.ExitNPCTask.Description()
            {
            };
            Task.ExitNPCTask destTask = new Task.ExitNPCTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }

        private void ReserveNextProcess_ExitFadeOut()
        {
            Task.ExitFadeOutTask.Description description = new Task.ExitFadeOutTask.Description()
            {
            };
            Task.ExitFadeOutTask destTask = new Task.ExitFadeOutTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }

        private void ReserveNextProcess_ExitComm()
        {
            Task.ExitCommTask.Description description = new Task.ExitCommTask.Description()
            {
            };
            Task.ExitCommTask destTask = new Task.ExitCommTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }

        private void ReserveNextProcess_ExitBattleSpotTrainer()
        {
            Task.ExitBattleSpotTrainerTask.Description description = new Task.ExitBattleSpotTrainerTask.Description()
            {
            };
            Task.ExitBattleSpotTrainerTask destTask = new Task.ExitBattleSpotTrainerTask(GetSharedData(), description);
            ReserveNextProcess(destTask);
        }
    }
}
