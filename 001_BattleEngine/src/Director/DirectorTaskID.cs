using System;

namespace BattleEngine.Director
{
	/// <summary>
	/// タスクIDの管理クラス
	/// </summary>
	public static class DirectorTaskID
	{
		// FNV-1 の素数
		private const ulong FNV_1_PRIME = 0x100_0000_01b3UL; // 1099511628211 (64-bit version)
		/// <summary>
		/// This is the standard 64-bit FNV offset basis. An empty string or an empty span hashes to
		/// exactly this value.
		/// </summary>
		private const ulong DEFAULT_OFFSET_BASIS = 0xCBF29CE484222325UL; // 14695981039346656837 (64-bit version)

		/// <summary>
		/// タスクIDの値
		/// </summary>
		public static readonly Value None = FnvHash64("None");

		/// <summary>
		/// タスクIDの値を保持する構造体
		/// </summary>
		public readonly struct Value : IEquatable<Value>
		{
			/// <summary>
			/// Equality compares only this hash, so two names that hash alike count as the same
			/// task kind.
			/// </summary>
			public readonly ulong Hash;
			public Value(ulong hash) => Hash = hash;

			/// <summary>
			/// 等しいかどうかを判定
			/// </summary>
			/// <param name="a">比較対象1</param>
			/// <param name="b">比較対象2</param>
			/// <returns>等しいかどうか</returns>
			public static bool operator ==(Value a, Value b) => a.Hash == b.Hash; // 演算子のオーバーロードによる等価比較
			public static bool operator !=(Value a, Value b) => a.Hash != b.Hash; // 演算子のオーバーロードによる非等価比較
			public bool Equals(Value other) => Hash == other.Hash; // IEquatable<T>インターフェースの実装
			public override bool Equals(object obj) => obj is Value && Equals((Value)obj); // オーバーライド
			public override int GetHashCode() => Hash.GetHashCode(); // ハッシュ値を返す
			public override string ToString() => $"0x{Hash:X16}"; // 文字列表現を返す
			/// <summary>
			/// This lets a Value be passed wherever a ulong is expected.
			/// </summary>
			public static implicit operator ulong(Value v) => v.Hash; // 暗黙的にulongに変換
		}

		/// <summary>
		/// 文字列からタスクIDを生成
		/// </summary>
		/// <param name="s">文字列</param>
		/// <returns>タスクIDの値</returns>
		public static Value FnvHash64(string s)
		{
			ulong hash = DEFAULT_OFFSET_BASIS;

			// Each UTF-16 char contributes only its low byte. For ASCII text the result equals the
			// span overload run over the same ASCII bytes.
			foreach (char c in s)
			{
				// The XOR comes before the multiply in each step, and the product wraps modulo
				// 2^64 in the default unchecked context.
				hash ^= (byte)c;
				hash *= FNV_1_PRIME; // FNV_1_prime
			}

			return new Value(hash);
		}

		/// <summary>
		/// バイト配列からタスクIDを生成
		/// </summary>
		/// <param name="data">バイト配列</param>
		/// <returns>タスクIDの値</returns>
		public static Value FnvHash64(ReadOnlySpan<byte> data)
		{
			ulong hash = DEFAULT_OFFSET_BASIS;

			foreach (byte b in data)
			{
				hash ^= b;
				hash *= FNV_1_PRIME; // FNV_1_prime
			}

			return new Value(hash);
		}
	}
}
