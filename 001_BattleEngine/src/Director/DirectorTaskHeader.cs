namespace BattleEngine.Director
{
	/// <summary>
	/// ディレクタータスクのヘッダ部分
	/// </summary>
	public struct DirectorTaskHeader
	{
		public ulong SerialNo;
		public DirectorTaskID.Value TaskID;

		/// <summary>
		/// デフォルトのコンストラクタ
		/// </summary>
		public DirectorTaskHeader()
		{
			// default(DirectorTaskHeader) skips this constructor and gives TaskID hash 0, not
			// None. Serial 0 is also the first serial the factory issues, so it does not mark an
			// unset header.
			this.SerialNo = 0;
			this.TaskID = DirectorTaskID.None;
		}

		/// <summary>
		/// 初期化を伴うコンストラクタ
		/// </summary>
		/// <param name="serialNo">シリアル番号</param>
		/// <param name="taskID">タスクID</param>
		public DirectorTaskHeader(ulong serialNo, DirectorTaskID.Value taskID)
		{
			this.SerialNo = serialNo;
			this.TaskID = taskID;
		}
	}
}
