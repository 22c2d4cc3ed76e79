/*
 * Keeps the numeric counters for a battle in three tables: battle-wide counters in a flat array,
 * per-client counters in a grid with five client columns, and per-side counters with two side
 * columns. Inc raises a counter by one but stops at the cap given in the matching max table. For
 * an out-of-range counter id, client or side, Get returns 0 and Inc and Set do nothing. Serialize
 * and Deserialize write and read all three tables as 64-bit values in one fixed order, so a buffer
 * of GetSerializedDataSize bytes round-trips the whole state.
 */
using System;
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// バトル内カウンター管理クラス。
    /// ターン数・逃走試行回数・交代回数・G使用回数をカウントする。
    /// </summary>
    public class BattleCounter : IBattleSerializable
    {
        public enum UniqueCounter : byte
        {
            BattleTurnCount = 0,
            EscapeTriedCount,
            Num
        }

        public enum ClientCounter : byte
        {
            MemberChangeCount = 0,
            Num
        }

        public enum SideCounter : byte
        {
            GUseCount = 0,
            Num
        }

        private const int ClientCount = 5;
        private const int SideNum = 2;

        /// <summary>
        /// Caps indexed by counter id: BattleTurnCount stops at 9999 and EscapeTriedCount at 30.
        /// Each max table needs one entry per enum member before Num, or Inc would index past its
        /// end.
        /// </summary>
        private static readonly ulong[] UniqueMax = { 9999ul, 30ul };
        private static readonly ulong[] ClientMax = { 255ul };
        private static readonly ulong[] SideMax = { 255ul };

        private readonly ulong[] _uniqueCount = new ulong[(int)UniqueCounter.Num];
        /// <summary>
        /// The grids are laid out as [counter, client] and [counter, side], with the enum value
        /// choosing the row.
        /// </summary>
        private readonly ulong[,] _clientCount = new ulong[(int)ClientCounter.Num, ClientCount];
        private readonly ulong[,] _sideCount = new ulong[(int)SideCounter.Num, SideNum];

        public BattleCounter()
        {
            Initialize();
        }

        public void Initialize()
        {
            // Array.Clear given only the array clears every element, across both dimensions of the
            // grids.
            Array.Clear(_uniqueCount);
            Array.Clear(_clientCount);
            Array.Clear(_sideCount);
        }

        public void CopyFrom(BattleCounter src)
        {
            Array.Copy(src._uniqueCount, _uniqueCount, _uniqueCount.Length);
            // Buffer.BlockCopy counts bytes, and Length on a two-dimensional array is its total
            // element count, so 1 row × 5 clients copies 40 bytes.
            Buffer.BlockCopy(src._clientCount, 0, _clientCount, 0, _clientCount.Length * sizeof(ulong));
            Buffer.BlockCopy(src._sideCount, 0, _sideCount, 0, _sideCount.Length * sizeof(ulong));
        }

        /// <summary>汎用カウンタを取得する。</summary>
        public ulong Get(UniqueCounter counterId)
        {
            // The enum has a byte base, so any cast value at or above Num is rejected here and
            // read as 0.
            if ((byte)counterId >= (byte)UniqueCounter.Num) return 0;
            return _uniqueCount[(byte)counterId];
        }

        /// <summary>汎用カウンタをインクリメントする。</summary>
        public void Inc(UniqueCounter counterId)
        {
            if ((byte)counterId >= (byte)UniqueCounter.Num) return;
            // Saturating increment: once a counter reaches its cap, further calls leave it there,
            // so the turn count never passes 9999 through Inc.
            if (_uniqueCount[(byte)counterId] < UniqueMax[(byte)counterId])
                _uniqueCount[(byte)counterId] = _uniqueCount[(byte)counterId] + 1;
        }

        /// <summary>汎用カウンタを直接設定する。</summary>
        public void Set(UniqueCounter counterId, ulong count)
        {
            if ((byte)counterId >= (byte)UniqueCounter.Num) return;
            // Stores the value as given without comparing it to UniqueMax, so Get may later return
            // more than the cap, and Inc then leaves such a value unchanged.
            _uniqueCount[(byte)counterId] = count;
        }

        /// <summary>クライアント別カウンタを取得する。</summary>
        public ulong Get(ClientCounter counterId, int clientId)
        {
            if ((byte)counterId >= (byte)ClientCounter.Num || clientId >= ClientCount) return 0;
            return _clientCount[(byte)counterId, clientId];
        }

        /// <summary>クライアント別カウンタをインクリメントする。</summary>
        public void Inc(ClientCounter counterId, int clientId)
        {
            if ((byte)counterId >= (byte)ClientCounter.Num || clientId >= ClientCount) return;
            if (_clientCount[(byte)counterId, clientId] < ClientMax[(byte)counterId])
                _clientCount[(byte)counterId, clientId]++;
        }

        /// <summary>クライアント別カウンタを直接設定する。</summary>
        public void Set(ClientCounter counterId, int clientId, ulong count)
        {
            if ((byte)counterId >= (byte)ClientCounter.Num || clientId >= ClientCount) return;
            _clientCount[(byte)counterId, clientId] = count;
            // Values above the cap are clamped, e.g. Set(MemberChangeCount, 0, 300) stores 255.
            if (_clientCount[(byte)counterId, clientId] > ClientMax[(byte)counterId])
                _clientCount[(byte)counterId, clientId] = ClientMax[(byte)counterId];
        }

        /// <summary>サイド別カウンタを取得する。</summary>
        public ulong Get(SideCounter counterId, BattleSide side)
        {
            if ((byte)counterId >= (byte)SideCounter.Num || (byte)side >= SideNum) return 0;
            return _sideCount[(byte)counterId, (byte)side];
        }

        /// <summary>サイド別カウンタをインクリメントする。</summary>
        public void Inc(SideCounter counterId, BattleSide side)
        {
            if ((byte)counterId >= (byte)SideCounter.Num || (byte)side >= SideNum) return;
            if (_sideCount[(byte)counterId, (byte)side] < SideMax[(byte)counterId])
                _sideCount[(byte)counterId, (byte)side]++;
        }

        // ---- IBattleSerializable ----

        public int Serialize(byte[] buffer)
        {
            // The MemoryStream wraps the caller's array at a fixed size, so the buffer must hold
            // at least GetSerializedDataSize bytes or the writer throws.
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);

            // The order is unique counters, then the client grid row by row, then the side grid;
            // Deserialize reads in this same order.
            for (int i = 0; i < (int)UniqueCounter.Num; i++) w.Write(_uniqueCount[i]);
            for (int i = 0; i < (int)ClientCounter.Num; i++)
                for (int j = 0; j < ClientCount; j++) w.Write(_clientCount[i, j]);
            for (int i = 0; i < (int)SideCounter.Num; i++)
                for (int j = 0; j < SideNum; j++) w.Write(_sideCount[i, j]);

            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);

            // Values are taken as read and are not clamped to their caps.
            for (int i = 0; i < (int)UniqueCounter.Num; i++) _uniqueCount[i] = r.ReadUInt64();
            for (int i = 0; i < (int)ClientCounter.Num; i++)
                for (int j = 0; j < ClientCount; j++) _clientCount[i, j] = r.ReadUInt64();
            for (int i = 0; i < (int)SideCounter.Num; i++)
                for (int j = 0; j < SideNum; j++) _sideCount[i, j] = r.ReadUInt64();

            return (int)ms.Position;
        }

        public int GetSerializedDataSize()
        {
            // With the current enums this is 2×8 + 1×5×8 + 1×2×8 = 16 + 40 + 16 = 72 bytes.
            int uniqueSize = (int)UniqueCounter.Num * sizeof(ulong);
            int clientSize = (int)ClientCounter.Num * ClientCount * sizeof(ulong);
            int sideSize = (int)SideCounter.Num * SideNum * sizeof(ulong);
            return uniqueSize + clientSize + sideSize;
        }
    }
}
