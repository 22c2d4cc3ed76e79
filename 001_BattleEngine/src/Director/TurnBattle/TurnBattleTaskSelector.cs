/*
 * Picks the task at index 0 of the container, or null when it is empty, with no priority beyond
 * position.
 */
namespace BattleEngine.Director.TurnBattle
{
    /// <summary>
    /// ターンバトルの実行するタスクを決める
    /// </summary>
    public class TurnBattleTaskSelector : DirectorTaskSelector
    {
        public override DirectorTask SelectTask()
        {
            // とりあえずで先頭のを返す
            if (GetTaskContainer().GetTaskCount() > 0)
            {
                return GetTaskContainer().GetTask(0);
            }
            return null;
        }
    }
}
