/*
 * Identifies interruptions with 64-bit values that compare by hash alone. None reuses the FNV-1
 * hash of "None" from DirectorTaskID, so it holds the same number as DirectorTaskID.None, but the
 * two are separate types.
 */
using System;

namespace BattleEngine.Director
{
	public static class InterruptionID
	{
		/// <summary>
		/// 値
		/// </summary>
		public static readonly InterruptionID.Value None = new(DirectorTaskID.FnvHash64("None").Hash);

		/// <summary>
		/// 値の構造体
		/// </summary>
		public readonly struct Value : IEquatable<Value>
		{
			public readonly ulong Hash; // IDの値
			public Value(ulong hash) => Hash = hash;

			// 演算子のオーバーロード
			public static bool operator ==(Value a, Value b) => a.Hash == b.Hash; // 等価比較
			public static bool operator !=(Value a, Value b) => a.Hash != b.Hash; // 非等価比較
			public bool Equals(Value other) => Hash == other.Hash; // IEquatable<T>インターフェースの実装
			/// <summary>
			/// A boxed value of any other type, including DirectorTaskID.Value, gives false.
			/// </summary>
			public override bool Equals(object obj) => obj is Value && Equals((Value)obj); // オーバーライド
			public override int GetHashCode() => Hash.GetHashCode(); // ハッシュ値を返す
			/// <summary>
			/// Always prints 16 hex digits with leading zeros.
			/// </summary>
			public override string ToString() => $"0x{Hash:X16}"; // 文字列表現を返す
		}
	}
}
