namespace BattleEngine.Director
{
	/// <summary>
	/// タスク処理を行うアルゴリズムの基底クラス
	/// </summary>
	public class DirectorTaskProcessor
	{
		/// <summary>
		/// セットアップパラメータ
		/// </summary>
		public struct SetupParam
		{
			public DirectorSharedData SharedData;
			public DirectorTaskContainer TaskContainer;
			public DirectorTaskFactory TaskFactory;
		}

		private DirectorSharedData _sharedData;
		private DirectorTaskContainer _taskContainer;
		private DirectorTaskFactory _taskFactory;
		/// <summary>
		/// Null means idle. Director selects a new task only while this is null.
		/// </summary>
		private DirectorTaskProcess _currentProcess;

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Setup(in SetupParam param)
		{
			_sharedData = param.SharedData;
			_taskContainer = param.TaskContainer;
			_taskFactory = param.TaskFactory;
		}

		/// <summary>
		/// 処理中かどうか
		/// </summary>
		/// <returns>true:処理中、false:未処理</returns>
		public bool IsProcessing()
		{
			return _currentProcess != null;
		}

		/// <summary>
		/// タスクを開始する
		/// </summary>
		/// <param name="task">開始するタスク</param>
		public void StartTask(DirectorTask task)
		{
			// The base CreateProcess returns null, which leaves the processor idle. The task has
			// already been removed from the container, so it is dropped.
			_currentProcess = CreateProcess(task);
		}

		/// <summary>
		/// タスクを更新する
		/// </summary>
		public void UpdateTask()
		{
			if (!IsProcessing())
			{
				return;
			}

			// Continue has no iteration limit, so a process that keeps returning it never lets
			// UpdateTask return.
			while (true)
			{
				// 現在のプロセスの処理結果を取得
				var result = _currentProcess.Process();

				if (result == DirectorTaskProcess.ProcessResult.Break)
				{
					// ループを抜ける
					break;
				}
				else if (result == DirectorTaskProcess.ProcessResult.Continue)
				{
					// 同じプロセスの処理を続ける
					continue;
				}
				else if (result == DirectorTaskProcess.ProcessResult.Terminate)
				{
					// 次のプロセスに移行して処理を終了
					var next = _currentProcess.GetReservedProcess();
					// The next process is not run in this call. A null here makes Director select
					// a new task on its next Update.
					_currentProcess = next; // 次のプロセスに移行

					// ループを抜ける
					break;
				}
			}
		}

		/// <summary>
		/// プロセスを生成する
		/// </summary>
		/// <remarks>Startの前に実行される</remarks>
		/// <param name="task">タスク</param>
		/// <returns>プロセス</returns>
		protected virtual DirectorTaskProcess CreateProcess(DirectorTask task)
		{
			// Derived processors build the first process of the chain here, usually by switching
			// on the task's ID.
			return null;
		}

		/// <summary>
		/// タスクを追加する
		/// </summary>
		/// <param name="task">追加するタスク</param>
		protected void AddTask(DirectorTask task)
		{
			// Tasks added here become candidates the next time the processor is idle.
			GetTaskContainer().AddTask(task);
		}

		/// <summary>
		/// 共有データを取得する
		/// </summary>
		/// <returns>共有データ</returns>
		protected DirectorSharedData GetSharedData() => _sharedData;

		/// <summary>
		/// タスクコンテナを取得する
		/// </summary>
		/// <returns>タスクコンテナ</returns>
		protected DirectorTaskContainer GetTaskContainer() => _taskContainer;

		/// <summary>
		/// タスクファクトリーを取得する
		/// </summary>
		/// <returns>タスクファクトリー</returns>
		protected DirectorTaskFactory GetDirectorTaskFactory() => _taskFactory;
	}
}
