/*
 * Holds battle-wide on/off flags in a bool array indexed by the Flag enum, with Set and Remove
 * switching one flag and Initialize clearing all of them. Serialize stores each flag as one byte,
 * 1 or 0, in enum order, and Deserialize treats any nonzero byte as set.
 */
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// バトルフラグ管理クラス。
    /// バトル中の一時的な状態をフラグ配列で管理する。
    /// </summary>
    public class BattleFlags : IBattleSerializable
    {
        public enum Flag : ushort
        {
            FirstPokeinDone = 0,
            Num
        }

        private const int FlagCount = (int)Flag.Num;

        private readonly bool[] _flags = new bool[FlagCount];

        public void Initialize()
        {
            System.Array.Clear(_flags, 0, FlagCount);
        }

        public void CopyFrom(BattleFlags src)
        {
            System.Array.Copy(src._flags, _flags, FlagCount);
        }

        /// <summary>
        /// Flag values are used directly as array indices, with no range check.
        /// </summary>
        public bool Get(Flag flag) => _flags[(ushort)flag];

        public void Set(Flag flag)
        {
            _flags[(ushort)flag] = true;
        }

        public void Remove(Flag flag)
        {
            _flags[(ushort)flag] = false;
        }

        public int Serialize(byte[] buffer)
        {
            for (int i = 0; i < FlagCount; i++)
                buffer[i] = _flags[i] ? (byte)1 : (byte)0;
            // Returns the number of bytes written, one per flag, which matches
            // GetSerializedDataSize.
            return FlagCount;
        }

        public int Deserialize(byte[] data)
        {
            for (int i = 0; i < FlagCount; i++)
                _flags[i] = data[i] != 0;
            return FlagCount;
        }

        public int GetSerializedDataSize() => FlagCount;
    }
}
