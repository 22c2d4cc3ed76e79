using System.Collections.Generic;

namespace BattleEngine.Director
{
	/// <summary>
	/// タスクコンテナ
	/// </summary>
	public class DirectorTaskContainer
	{
		/// <summary>
		/// The list keeps insertion order, and GetTask indexes into that order.
		/// </summary>
		private readonly List<DirectorTask> _tasks = new();

		/// <summary>
		/// タスクを追加
		/// </summary>
		/// <param name="task">追加するタスク</param>
		public void AddTask(DirectorTask task)
		{
			// There is no duplicate check, so the same task can be added twice.
			_tasks.Add(task);
		}

		/// <summary>
		/// タスクの数を取得
		/// </summary>
		/// <returns>タスクの数</returns>
		public int GetTaskCount()
		{
			return _tasks.Count;
		}

		/// <summary>
		/// 指定されたインデックスのタスクを取得
		/// </summary>
		/// <param name="idx">インデックス</param>
		/// <returns>取得したタスク</returns>
		public DirectorTask GetTask(int idx)
		{
			// Throws ArgumentOutOfRangeException outside 0 to GetTaskCount() - 1.
			return _tasks[idx];
		}

		/// <summary>
		/// タスクを削除
		/// </summary>
		/// <param name="task">削除するタスク</param>
		public void RemoveTask(DirectorTask task)
		{
			// This removes only the first reference-equal entry. A task that is not present is
			// ignored.
			_tasks.Remove(task);
		}
	}
}
