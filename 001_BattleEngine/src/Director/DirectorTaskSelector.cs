namespace BattleEngine.Director
{
	/// <summary>
	/// タスクを選択するアルゴリズムの基底クラス
	/// </summary>
	public abstract class DirectorTaskSelector
	{
		/// <summary>
		/// セットアップパラメータ
		/// </summary>
		public struct SetupParam
		{
			/// <summary>
			/// The selector gets no factory, so it chooses among existing tasks and cannot create
			/// new ones.
			/// </summary>
			public DirectorSharedData SharedData;
			public DirectorTaskContainer TaskContainer;
		}

		/// <summary>
		/// This field is null until Setup. A SelectTask result of null means nothing starts this
		/// tick, and Director then skips the removal.
		/// </summary>
		private DirectorSharedData _sharedData;
		private DirectorTaskContainer _taskContainer;

		/// <summary>
		/// タスクを選択する
		/// </summary>
		/// <returns>タスク</returns>
		public abstract DirectorTask SelectTask();

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <param name="param">セットアップパラメータ</param>
		public void Setup(in SetupParam param)
		{
			_sharedData = param.SharedData;
			_taskContainer = param.TaskContainer;
		}

		/// <summary>
		/// 戦場環境クラスを取得する
		/// </summary>
		/// <returns>戦場環境クラス</returns>
		protected BattleEnv.BattleEnv GetBattleEnv() => _sharedData.GetBattleEnv();

		/// <summary>
		/// メインモジュールのクエリインターフェースを取得する
		/// </summary>
		/// <returns>メインモジュールのクエリインターフェース</returns>
		protected BattleEngine.Section.IMainModuleQuery GetMainModule() => _sharedData.GetMainModule();

		/// <summary>
		/// サーバーのクエリインターフェースを取得する
		/// </summary>
		/// <returns>サーバーのクエリインターフェース</returns>
		protected IServerQuery GetServer() => _sharedData.GetServer();

		/// <summary>
		/// タスクコンテナを取得する
		/// </summary>
		/// <returns>タスクコンテナ</returns>
		protected DirectorTaskContainer GetTaskContainer() => _taskContainer;
	}
}
