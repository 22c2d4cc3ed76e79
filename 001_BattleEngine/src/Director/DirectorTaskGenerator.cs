namespace BattleEngine.Director
{
	/// <summary>
	/// タスクを生成するアルゴリズムの基底クラス
	/// </summary>
	public abstract class DirectorTaskGenerator
	{
		/// <summary>
		/// セットアップパラメータ
		/// </summary>
		public struct SetupParam
		{
			public DirectorSharedData SharedData;
			public DirectorTaskFactory TaskFactory;
			public DirectorTaskContainer TaskContainer;
		}

		/// <summary>
		/// These fields are null until Setup, so derived constructors must not use the accessors.
		/// </summary>
		private DirectorSharedData _sharedData;
		private DirectorTaskFactory _taskFactory;
		private DirectorTaskContainer _taskContainer;

		/// <summary>
		/// タスクを生成する
		/// </summary>
		public abstract void GenerateTask();

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="param">セットアップパラメータ</param>
		public void Setup(in SetupParam param)
		{
			// Setup is not virtual, and Director calls it only for a generator that was supplied.
			_sharedData = param.SharedData;
			_taskContainer = param.TaskContainer;
			_taskFactory = param.TaskFactory;
		}

		/// <summary>
		/// 割り込み時にタスクを生成
		/// </summary>
		/// <param name="interruption">割り込み</param>
		public virtual void GenerateInterruptTask(Interruption interruption)
		{
		}

		/// <summary>
		/// タスクを追加する
		/// </summary>
		/// <param name="task">追加するタスク</param>
		protected void AddTask(DirectorTask task)
		{
			// Added tasks go straight into the shared container. GenerateTask runs just before
			// SelectTask in Director.Update, so a task added there can be chosen in the same tick.
			_taskContainer.AddTask(task);
		}

		/// <summary>
		/// タスクファクトリーを取得
		/// </summary>
		/// <returns>タスクファクトリー</returns>
		protected DirectorTaskFactory GetDirectorTaskFactory() => _taskFactory;

		/// <summary>
		/// タスクコンテナを取得
		/// </summary>
		/// <returns>タスクコンテナ</returns>
		protected DirectorTaskContainer GetDirectorTaskContainer() => _taskContainer;

		/// <summary>
		/// メインモジュールを取得
		/// </summary>
		/// <returns>メインモジュール</returns>
		protected BattleEngine.Section.IMainModuleQuery GetMainModule() => _sharedData.GetMainModule();

		/// <summary>
		/// 戦場環境を取得
		/// </summary>
		/// <returns>戦場環境</returns>
		protected BattleEnv.BattleEnv GetBattleEnv() => _sharedData.GetBattleEnv();

		/// <summary>
		/// サーバーを取得
		/// </summary>
		/// <returns>サーバー</returns>
		protected IServerQuery GetServer() => _sharedData.GetServer();
	}
}
