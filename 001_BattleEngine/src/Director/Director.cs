/*
 * Runs the director loop that feeds battle tasks through generation, selection and processing.
 * Setup stores the engine references and the optional generator, selector and processor, then
 * passes the same shared data, container and factory to each of them. On each Update, a new task
 * is picked only while no process is running: the generator is called, the selector chooses a
 * task, and that task leaves the container and becomes the processor's current process. The
 * processor is then advanced once, and interruptions go straight to the generator.
 */
using BattleEngine;
using BattleEngine.BattleEnv;
using BattleEngine.Section;

namespace BattleEngine.Director
{
	/// <summary>
	/// ゲームシステムの方針を司るクラス
	/// </summary>
	public class Director
	{
		private BattleEngine.Section.IMainModuleQuery _mainModule;
		private BattleEnv.BattleEnv _battleEnv;
		private IServerQuery _server;

		/// <summary>
		/// Created once in the constructor and handed to every part, so all tasks draw their serial
		/// numbers from this one counter.
		/// </summary>
		private DirectorTaskFactory _taskFactory;
		/// <summary>
		/// One list shared by generator, selector and processor; tasks added by any of them become
		/// visible to the selector on the next selection.
		/// </summary>
		private DirectorTaskContainer _taskContainer;
		private DirectorTaskSelector _taskSelector;
		private DirectorTaskGenerator _taskGenerator;
		private DirectorTaskProcessor _taskProcessor;

		private readonly DirectorSharedData _sharedData = new();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Director()
		{
			_taskFactory = new DirectorTaskFactory();
			_taskContainer = new DirectorTaskContainer();
			// Stays null unless a SetupParam supplies one; Update calls the generator, selector
			// and processor without checking for null, so all three must be supplied before Update
			// runs.
			_taskGenerator = null; // SetupParamで設定可能
			_taskSelector = null; // SetupParamで設定可能
			_taskProcessor = null; // SetupParamで設定可能
		}

		/// <summary>
		/// セットアップパラメータ
		/// </summary>
		public struct SetupParam
		{
			public BattleEngine.Section.IMainModuleQuery MainModule;
			public BattleEnv.BattleEnv BattleEnv;
			public IServerQuery Server;

			public DirectorTaskSelector TaskSelector;
			public DirectorTaskGenerator TaskGenerator;
			public DirectorTaskProcessor TaskProcessor;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="param">セットアップパラメータ</param>
		public void Setup(in SetupParam param)
		{
			_mainModule = param.MainModule;
			_battleEnv = param.BattleEnv;
			_server = param.Server;
			// A null entry keeps whatever was set before, so a second Setup call with nulls does
			// not clear earlier parts.
			if (param.TaskGenerator != null) _taskGenerator = param.TaskGenerator;
			if (param.TaskSelector != null) _taskSelector = param.TaskSelector;
			if (param.TaskProcessor != null) _taskProcessor = param.TaskProcessor;

			// 各部品のセットアップ
			SetupSharedData();
			SetupTaskGenerator();
			SetupTaskSelector();
			SetupTaskProcessor();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			// While a process spans several frames, no generation or selection happens; tasks wait
			// in the container until the processor is idle.
			if (!_taskProcessor.IsProcessing())
			{
				// タスクの生成、選択、開始
				_taskGenerator.GenerateTask();

				var selectedTask = _taskSelector.SelectTask();
				if (selectedTask != null)
				{
					// Removed before starting, so the same task cannot be selected again on a
					// later frame.
					_taskContainer.RemoveTask(selectedTask);
					_taskProcessor.StartTask(selectedTask);
				}
			}

			// タスクの更新
			_taskProcessor.UpdateTask();
		}

		/// <summary>
		/// 割り込みを通知
		/// </summary>
		/// <param name="interruption">割り込み</param>
		public void NotifyInterruption(Interruption interruption)
		{
			// The base generator's interruption handler is empty, so an interruption adds tasks
			// only if a subclass overrides it.
			_taskGenerator.GenerateInterruptTask(interruption);
		}

		/// <summary>
		/// 共有データの初期化
		/// </summary>
		private void SetupSharedData()
		{
			var sharedParam = new DirectorSharedData.SetupParam
			{
				MainModule = _mainModule,
				BattleEnv = _battleEnv,
				Server = _server,
				TaskFactory = _taskFactory,
				TaskContainer = _taskContainer
			};
			_sharedData.Setup(sharedParam);
		}

		/// <summary>
		/// タスク生成アルゴリズムの初期化
		/// </summary>
		private void SetupTaskGenerator()
		{
			// With no generator supplied, its setup is skipped rather than failing.
			if (_taskGenerator == null) return;
			var generatorParam = new DirectorTaskGenerator.SetupParam
			{
				SharedData = _sharedData,
				TaskContainer = _taskContainer,
				TaskFactory = _taskFactory
			};
			_taskGenerator.Setup(generatorParam);
		}

		/// <summary>
		/// タスク選択アルゴリズムの初期化
		/// </summary>
		private void SetupTaskSelector()
		{
			if (_taskSelector == null) return;
			// The selector gets no factory, only the container it chooses from.
			var selectorParam = new DirectorTaskSelector.SetupParam
			{
				SharedData = _sharedData,
				TaskContainer = _taskContainer
			};
			_taskSelector.Setup(selectorParam);
		}

		/// <summary>
		/// タスク処理アルゴリズムの初期化
		/// </summary>
		private void SetupTaskProcessor()
		{
			if (_taskProcessor == null) return;
			var processorParam = new DirectorTaskProcessor.SetupParam
			{
				SharedData = _sharedData,
				TaskContainer = _taskContainer,
				TaskFactory = _taskFactory
			};
			_taskProcessor.Setup(processorParam);
		}
	}
}
