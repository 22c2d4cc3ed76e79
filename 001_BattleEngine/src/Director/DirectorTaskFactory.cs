namespace BattleEngine.Director
{
	/// <summary>
	/// ディレクタータスクのファクトリ
	/// </summary>
	public class DirectorTaskFactory
	{
		/// <summary>
		/// Both overloads share this counter, so serials are unique and rising within one factory.
		/// Because of the post-increment, the first task gets 0 and the second gets 1.
		/// </summary>
		private ulong _taskSerialNo = 0;

		/// <summary>
		/// タスクを作成
		/// </summary>
		/// <param name="taskID">タスクのID</param>
		/// <param name="description">タスクの説明</param>
		/// <returns>作成されたタスク</returns>
		public DirectorTask CreateTask(DirectorTaskID.Value   taskID, object description)
		{
			var header = new DirectorTaskHeader(_taskSerialNo++, taskID);
			return new DirectorTask(header, description);
		}

		/// <summary>
		/// ジェネリック型を使用してタスクを作成
		/// </summary>
		/// <typeparam name="TDescription">タスクの説明の型</typeparam>
		/// <param name="taskID">タスクのID</param>
		/// <param name="description">タスクの説明</param>
		/// <returns>作成されたタスク</returns>
		public DirectorTask CreateTask<TDescription>(DirectorTaskID.Value taskID, TDescription description)
			where TDescription : struct
		{
			// The struct description is boxed into the task body here, the same as in the object
			// overload.
			var header = new DirectorTaskHeader(_taskSerialNo++, taskID);
			return new DirectorTask(header, description);
		}
	}
}
