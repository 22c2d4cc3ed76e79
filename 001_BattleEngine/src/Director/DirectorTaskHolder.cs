namespace BattleEngine.Director
{
	/// <summary>
	/// タスクを保持するクラス
	/// </summary>
	/// <typeparam name="T">タスクの型</typeparam>
	public class DirectorTaskHolder<T> where T : struct
	{
		// ディレクタータスクのインスタンスを保持するフィールド
		private readonly DirectorTask _task;

		/// <summary>
		/// DirectorTask を受け取るコンストラクタ
		/// </summary>
		/// <param name="task">DirectorTask インスタンス</param>
		public DirectorTaskHolder(DirectorTask task)
		{
			// The body type is not checked here. A mismatch only shows when GetDescription is
			// called.
			_task = task;
		}

		/// <summary>
		/// DirectorTaskHolder を受け取るコンストラクタ
		/// </summary>
		/// <param name="src">DirectorTaskHolder インスタンス</param>
		public DirectorTaskHolder(DirectorTaskHolder<T> src)
		{
			// The copy shares the same DirectorTask reference; the task itself is not copied.
			_task = src.GetDirectorTask();
		}

		/// <summary>
		/// タスクの説明を取得する
		/// </summary>
		/// <returns>タスクの説明</returns>
		public T GetDescription() => _task.GetBody<T>();

		/// <summary>
		/// タスクを取得する
		/// </summary>
		/// <returns>タスク</returns>
		public DirectorTask GetDirectorTask() => _task;
	}
}
