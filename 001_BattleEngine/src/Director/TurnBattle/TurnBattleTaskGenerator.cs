/*
 * Decides what to queue on each call. Until the FirstPokeinDone flag is set, it initializes all
 * server adapters and the battle driver and adds a SetupTask. After that, it adds a
 * SelectActionTask, but only when the task container is empty.
 */
using BattleEngine.Director.TurnBattle.Task;
using BattleEngine.Recorder;

namespace BattleEngine.Director.TurnBattle
{
    /// <summary>
    /// ターンバトル：ゲームフロー制御クラス
    /// </summary>
    public class TurnBattleTaskGenerator : DirectorTaskGenerator
    {
        public override void GenerateTask()
        {
            // バトル開始時
            if (GetBattleEnv().GetBattleFlags().Get(BattleFlags.Flag.FirstPokeinDone) == false)
            {
                // Every call made while the flag is still unset repeats this initialization and
                // adds another SetupTask.
                GetServer().InitAllAdapter();

                GetServer().GetBattleDriver().Initialize();

                // バトル開始の演出
                GenerateSetupTask();
            }
            else if (GetDirectorTaskContainer().GetTaskCount() == 0)
            {
                // アクション選択
                GenerateSelectActionTask();
            }
        }

        private void GenerateSetupTask()
        {
            AddTask(
                GetDirectorTaskFactory()
                    .CreateTask<SetupTask.Description>(SetupTask.TaskID, new SetupTask.Description())
            );
        }

        private void GenerateSelectActionTask()
        {
            AddTask(
                GetDirectorTaskFactory()
                    .CreateTask<SelectActionTask.Description>(SelectActionTask.TaskID, new SelectActionTask.Description())
            );
        }
    }
}
