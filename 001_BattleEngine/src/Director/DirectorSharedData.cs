/*
 * Bundles the main module, battle environment, server, task factory and task container behind one
 * object, so that generators, selectors, processors and processes reach them through getters
 * instead of separate fields. Director creates a single instance and passes that same reference to
 * every part, so a later Setup call replaces the values that all parts see. Until Setup runs,
 * every getter returns null.
 */
using BattleEngine.BattleEnv;
using BattleEngine.Section;

namespace BattleEngine.Director
{
	/// <summary>
	/// ディレクターシステムの共有データ
	/// </summary>
	public class DirectorSharedData
	{
		/// <summary>
		/// セットアップパラメータ
		/// </summary>
		public struct SetupParam
		{
			/// <summary>
			/// Each field is copied into this object as it stands; the referenced module,
			/// environment and server objects are shared, not duplicated.
			/// </summary>
			public BattleEngine.Section.IMainModuleQuery MainModule;
			public BattleEnv.BattleEnv BattleEnv;
			public IServerQuery Server;
			public DirectorTaskFactory TaskFactory;
			public DirectorTaskContainer TaskContainer;
		}

		private BattleEngine.Section.IMainModuleQuery _mainModule;
		private BattleEnv.BattleEnv _battleEnv;
		private IServerQuery _server;
		private DirectorTaskFactory _taskFactory;
		/// <summary>
		/// The same container and factory that Director passes to its parts directly.
		/// </summary>
		private DirectorTaskContainer _taskContainer;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="param">セットアップパラメータ</param>
		public void Setup(in SetupParam param)
		{
			_mainModule = param.MainModule;
			_battleEnv = param.BattleEnv;
			_server = param.Server;
			_taskFactory = param.TaskFactory;
			_taskContainer = param.TaskContainer;
		}

		/// <summary>
		/// メインモジュールを取得
		/// </summary>
		/// <returns>メインモジュール</returns>
		public BattleEngine.Section.IMainModuleQuery GetMainModule() => _mainModule;

		/// <summary>
		/// 戦場環境を取得
		/// </summary>
		/// <returns>戦場環境</returns>
		public BattleEnv.BattleEnv GetBattleEnv() => _battleEnv;

		/// <summary>
		/// サーバーを取得
		/// </summary>
		/// <returns>サーバー</returns>
		public IServerQuery GetServer() => _server;

		/// <summary>
		/// ディレクタータスクファクトリを取得
		/// </summary>
		/// <returns>ディレクタータスクファクトリ</returns>
		public DirectorTaskFactory GetDirectorTaskFactory() => _taskFactory;

		/// <summary>
		/// ディレクタータスクコンテナを取得
		/// </summary>
		/// <returns>ディレクタータスクコンテナ</returns>
		public DirectorTaskContainer GetDirectorTaskContainer() => _taskContainer;
	}
}
