/*
 * Turns a queued DirectorTask into the process object that runs it. CreateProcess reads the task
 * ID from the header and compares it, in turn, with the static TaskID of each known turn-battle
 * task, building the first match. An ID with no match gives null. Construction goes through
 * CreateTaskProcess, which unpacks the typed description and calls the task's constructor by
 * reflection with the shared data.
 */
using BattleEngine.Director.TurnBattle.Task;
using System;

namespace BattleEngine.Director.TurnBattle
{
    /// <summary>
    /// ターンバトルのちょっとした処理まとめ
    /// </summary>
    public class TurnBattleTaskProcessor : DirectorTaskProcessor
    {
        protected override DirectorTaskProcess CreateProcess(DirectorTask task)
        {
            DirectorTaskHeader header = task.GetHeader();

            // IDs are compared by value and the first matching branch wins, so the order only
            // matters if two TaskIDs are equal.
            DirectorTaskID.Value taskId = header.TaskID;
            if (taskId == SetupTask.TaskID)
            {
                // SetupTask is the task the generator adds at battle start, before the
                // FirstPokeinDone flag is set.
                return CreateTaskProcess<SetupTask, SetupTask.Description>(task);
            }

            if (taskId == SelectActionTask.TaskID)
            {
                return CreateTaskProcess<SelectActionTask, SelectActionTask.Description>(task);
            }

            if (taskId == SelectChangeOrEscapeTask.TaskID)
            {
                return CreateTaskProcess<SelectChangeOrEscapeTask, SelectChangeOrEscapeTask.Description>(task);
            }

            if (taskId == SelectCoverPokeTask.TaskID)
            {
                return CreateTaskProcess<SelectCoverPokeTask, SelectCoverPokeTask.Description>(task);
            }

            //　ポケモンを変え直す
            if (taskId == PokeChangeAfterFirstPokeInTask.TaskID)
            {
                return CreateTaskProcess<PokeChangeAfterFirstPokeInTask, PokeChangeAfterFirstPokeInTask.Description>(task);
            }

            // 割り込みでのポケモンの入れ替え処理
            if (taskId == InterruptPokeChangeTask.TaskID)
            {
                return CreateTaskProcess<InterruptPokeChangeTask, InterruptPokeChangeTask.Description>(task);
            }

            // 行動選択後のサーバーコマンド実行
            if (taskId == ServerCommandAfterActionSelectTask.TaskID)
            {
                return CreateTaskProcess<ServerCommandAfterActionSelectTask, ServerCommandAfterActionSelectTask.Description>(task);
            }
            // 崩れたポケモンの交換後のサーバーコマンド実行
            if (taskId == ServerCommandAfterCoverPokeSelectTask.TaskID)
            {
                return CreateTaskProcess<ServerCommandAfterCoverPokeSelectTask, ServerCommandAfterCoverPokeSelectTask.Description>(task);
            }
            // 途中参加ポケモンの入れ替え後のサーバーコマンド実行
            if (taskId == ServerCommandAfterInterruptPokeChangeTask.TaskID)
            {
                return CreateTaskProcess<ServerCommandAfterInterruptPokeChangeTask, ServerCommandAfterInterruptPokeChangeTask.Description>(task);
            }
            // 時間切れを各クライアントに送る
            if (taskId == SyncClientLimitTimeTask.TaskID)
            {
                return CreateTaskProcess<SyncClientLimitTimeTask, SyncClientLimitTimeTask.Description>(task);
            }
            // 時間切れの演出実行
            if (taskId == NotifyTimeUpTask.TaskID)
            {
                return CreateTaskProcess<NotifyTimeUpTask, NotifyTimeUpTask.Description>(task);
            }
            if (taskId == ExitNPCTask.TaskID)
            {
                return CreateTaskProcess<ExitNPCTask, ExitNPCTask.Description>(task);
            }
            if (taskId == ExitBattleSpotTrainerTask.TaskID)
            {
                return CreateTaskProcess<ExitBattleSpotTrainerTask, ExitBattleSpotTrainerTask.Description>(task);
            }
            if (taskId == ExitWildWinTask.TaskID)
            {
                return CreateTaskProcess<ExitWildWinTask, ExitWildWinTask.Description>(task);
            }
            if (taskId == ExitWildLoseTask.TaskID)
            {
                return CreateTaskProcess<ExitWildLoseTask, ExitWildLoseTask.Description>(task);
            }
            if (taskId == ExitWildForceTask.TaskID)
            {
                return CreateTaskProcess<ExitWildForceTask, ExitWildForceTask.Description>(task);
            }
            if (taskId == ExitCommTask.TaskID)
            {
                return CreateTaskProcess<ExitCommTask, ExitCommTask.Description>(task);
            }
            if (taskId == ExitFadeOutTask.TaskID)
            {
                // ExitFadeOutTask is reached from every other exit task, and it reserves
                // QuitBattleTask, the last entry here.
                return CreateTaskProcess<ExitFadeOutTask, ExitFadeOutTask.Description>(task);
            }
            if (taskId == QuitBattleTask.TaskID)
            {
                return CreateTaskProcess<QuitBattleTask, QuitBattleTask.Description>(task);
            }

            // Unlisted IDs return null; a new task type needs its own branch above.
            return null;
        }

        /// <summary>
        /// The struct constraint matches the value-type Description nested in each task class.
        /// </summary>
        private TProcess CreateTaskProcess<TProcess, TDescription>(DirectorTask task)
            where TProcess : DirectorTaskProcess
            where TDescription : struct
        {
            // TDescription is the same struct passed to CreateTask for that ID, as the generator
            // does for SetupTask and SelectActionTask.
            DirectorTaskHolder<TDescription> taskHolder = new DirectorTaskHolder<TDescription>(task);
            TDescription description = taskHolder.GetDescription();
            // Activator.CreateInstance looks for a public constructor taking the shared data and
            // the boxed description; if there is none, it throws MissingMethodException instead of
            // returning null.
            return (TProcess)Activator.CreateInstance(typeof(TProcess), GetSharedData(), description);
        }
    }
}
