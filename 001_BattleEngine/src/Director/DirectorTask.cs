namespace BattleEngine.Director
{
	/// <summary>
	/// タスクの基本となるクラス
	/// </summary>
	public class DirectorTask
	{
		private readonly DirectorTaskHeader _header;
		/// <summary>
		/// The body is stored as object, so a struct body is boxed. GetBody&lt;T&gt; throws
		/// InvalidCastException unless T is the exact stored type.
		/// </summary>
		private readonly object _body;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="header">ヘッダー</param>
		/// <param name="body">ボディ</param>
		public DirectorTask(DirectorTaskHeader header, object body)
		{
			_header = header;
			_body = body;
		}

		/// <summary>
		/// ヘッダーを取得
		/// </summary>
		/// <returns>ヘッダー</returns>
		public DirectorTaskHeader GetHeader() => _header;

		/// <summary>
		/// ボディを取得
		/// </summary>
		/// <returns>ボディ</returns>
		public object GetBody() => _body;

		/// <summary>
		/// ボディを指定の型で取得
		/// </summary>
		/// <typeparam name="T">取得するボディの型</typeparam>
		/// <returns>取得したボディ</returns>
		public T GetBody<T>() where T : struct => (T)_body;	}
}
