/*
 * Holds the ball to be picked up and whether it is still claimable, packed into a fixed three-byte
 * little-endian record.
 */
using System;
using System.Buffers.Binary;
using BattleEngine.Core.Types;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// たまひろいで拾うボールの記録（最初の1個だけ、受け取ると無効になる）。
    /// </summary>
    public struct BallPickupData
    {
        public ItemNo BallItemId;
        public bool BallValid;

        public static BallPickupData Empty => new BallPickupData { BallItemId = ItemNo.Null, BallValid = false };

        /// <summary>固定長：アイテム番号 2 バイト + 有効フラグ 1 バイト</summary>
        public static int GetSerializedSize() => 3;

        public uint Serialize(Span<byte> buffer)
        {
            // Bytes 0–1 hold the item number and byte 2 the flag. A span shorter than three bytes
            // throws, and both methods return the 3 bytes used.
            BinaryPrimitives.WriteUInt16LittleEndian(buffer, (ushort)BallItemId);
            buffer[2] = (byte)(BallValid ? 1 : 0);
            return 3;
        }

        public uint Deserialize(ReadOnlySpan<byte> data)
        {
            BallItemId = (ItemNo)BinaryPrimitives.ReadUInt16LittleEndian(data);
            BallValid = data[2] != 0;
            return 3;
        }
    }
}
