namespace BattleEngine.Director
{
	/// <summary>
	/// タスクの前処理、更新、後処理を行う処理単位の基本クラス
	/// </summary>
	public abstract class DirectorTaskProcess
	{
		/// <summary>
		/// 処理の戻り値
		/// </summary>
		public enum ProcessResult
		{
			/// <summary>
			/// Break stops this tick and calls Process again on the next UpdateTask. Continue calls
			/// Process again at once in the same tick. Terminate switches to the reserved process,
			/// which first runs on the next UpdateTask.
			/// </summary>
			Break, // 処理を中断
			Continue, // 処理を続行
			Terminate, // 処理を終了
		}

		private readonly DirectorSharedData _sharedData;
		private readonly DirectorTaskID.Value _taskID;
		/// <summary>
		/// The progress step counter starts at 0 and is read only by derived classes.
		/// </summary>
		private uint _progress;
		/// <summary>
		/// The last ReserveNextProcess call before Terminate wins. If this is still null at
		/// Terminate, the chain ends and the processor goes idle.
		/// </summary>
		private DirectorTaskProcess _nextProcess;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="taskID">タスクのID</param>
		/// <param name="sharedData">共有データ</param>
		protected DirectorTaskProcess(DirectorTaskID.Value taskID, DirectorSharedData sharedData)
		{
			_sharedData = sharedData;
			_taskID = taskID;
			_progress = 0;
			_nextProcess = null;
		}

		/// <summary>
		/// 処理を実行
		/// </summary>
		/// <returns>処理の結果</returns>
		public virtual ProcessResult Process()
		{
			// A process that does not override this ends on its first call.
			return ProcessResult.Terminate;
		}

		/// <summary>
		/// 次のプロセスの予約を取得
		/// </summary>
		/// <returns>次のプロセス</returns>
		public DirectorTaskProcess GetReservedProcess() => _nextProcess;

		/// <summary>
		/// タスクのIDを取得
		/// </summary>
		/// <returns>タスクのID</returns>
		public DirectorTaskID.Value GetTaskID() => _taskID;

		/// <summary>
		/// 進捗を取得
		/// </summary>
		/// <returns>進捗</returns>
		protected uint GetProgress() => _progress;

		/// <summary>
		/// 進捗を設定
		/// </summary>
		/// <param name="value">設定する値</param>
		protected void SetProgress(uint value) => _progress = value;

		/// <summary>
		/// 進捗をインクリメント
		/// </summary>
		protected void IncrementProgress() => _progress++;

		/// <summary>
		/// 次のプロセスを予約
		/// </summary>
		/// <param name="process">次のプロセス</param>
		protected void ReserveNextProcess(DirectorTaskProcess process) => _nextProcess = process;

		/// <summary>
		/// 共有データを取得
		/// </summary>
		/// <returns>共有データ</returns>
		protected DirectorSharedData GetSharedData() => _sharedData;

		/// <summary>
		/// メインモジュールを取得
		/// </summary>
		/// <returns>メインモジュール</returns>
		protected BattleEngine.Section.IMainModuleQuery GetMainModule() => GetSharedData().GetMainModule();

		/// <summary>
		/// サーバーを取得
		/// </summary>
		/// <returns>サーバー</returns>
		protected IServerQuery GetServer() => GetSharedData().GetServer();

		/// <summary>
		/// 戦場環境を取得
		/// </summary>
		/// <returns>戦場環境</returns>
		protected BattleEnv.BattleEnv GetBattleEnv() => GetSharedData().GetBattleEnv();
	}
}
