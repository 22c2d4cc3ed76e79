/*
 * Records up to five distinct client IDs that escaped a battle, with 0x05 marking an empty slot,
 * and turns that record into a battle result seen from one client. Add fills slots front to back
 * and increments a count, and CheckWinner reads only the first count slots. Copy, Serialize and
 * Deserialize move the count and all five slots together. The serialized form is a fixed 12-byte
 * layout, the size GetSerializedDataSize returns.
 */
using System;
using System.IO;

using BattleEngine.Daldedor.Unit;
using BattleEngine.Core.Types;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// 逃げたクライアント情報
    /// </summary>
    public class EscapeInfo : IBattleSerializable
    {
        private const int ClientCount = 5;
        private const byte ClientNull = 0x05;
        private uint _count;
        private readonly byte[] _clientIds = new byte[ClientCount];

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EscapeInfo()
        {
            Clear();
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            _count = 0;
            System.Array.Fill(_clientIds, ClientNull);
        }

        /// <summary>
        /// 逃げたクライアント登録
        /// </summary>
        /// <param name="clientId">クライアントID</param>
        public void Add(byte clientId)
        {
            // Slots fill in order with no gaps, so a duplicate is always met before the first free
            // slot. When all five slots are taken, a new ID is dropped and _count stays at 5.
            for (int idx = 0; idx < ClientCount; idx++)
            {
                if (_clientIds[idx] == clientId)
                {
                    // 同じクライアントを２回登録しないようにする
                    return;
                }

                if (_clientIds[idx] == ClientNull)
                {
                    // 空いているところに登録する
                    _clientIds[idx] = clientId;
                    _count++;
                    break;
                }
            }
        }

        /// <summary>
        /// 逃げたクライアント数の取得
        /// </summary>
        /// <returns>逃げたクライアント数</returns>
        public uint GetCount()
        {
            return _count;
        }

        /// <summary>
        /// 勝者の逃げか判定
        /// </summary>
        /// <param name="envUtil">バトル環境ユーティリティ</param>
        /// <param name="myClientId">自分のクライアントID</param>
        /// <param name="competitorType">戦闘相手の種類</param>
        /// <returns>逃げた場合 Run、相手が逃げた場合 BattleResult.RunEnemy</returns>
        public BattleResult CheckWinner(IBattleEnvUtil envUtil, byte myClientId, BattleCompetitor competitorType)
        {
            bool isEscapeFriend = false;
            bool isEscapeEnemy = false;
            // Only the first _count slots are read, and these are exactly the registered IDs in
            // registration order.
            for (uint escapeIdx = 0; escapeIdx < _count; escapeIdx++)
            {
                byte escapedClientId = _clientIds[(int)escapeIdx];
                if (envUtil.IsFriendClientId(escapedClientId, myClientId))
                {
                    isEscapeFriend = true;
                    continue;
                }
                isEscapeEnemy = true;
            }

            // Example: a friend and an enemy both escaped. Against a Wild or Trainer opponent this
            // gives Run; against any other competitor type it gives Draw.
            if (isEscapeFriend && isEscapeEnemy)
            {
                // 敵味方ともに逃げた場合は野生・トレーナーとの戦闘では逃げたことにし、それ以外は引き分け
                if (competitorType == BattleCompetitor.Wild || competitorType == BattleCompetitor.Trainer)
                {
                    return BattleResult.Run;
                }
                else
                {
                    return BattleResult.Draw;
                }
            }
            else if (isEscapeFriend)
            {
                return BattleResult.Run;
            }
            else
            {
                // Also reached when nothing escaped (_count is 0), which gives RunEnemy.
                return BattleResult.RunEnemy;
            }
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="dst">コピー先</param>
        public void Copy(EscapeInfo dst)
        {
            // Every slot is copied, including empty markers, so dst ends up identical whatever it
            // held before.
            dst._count = this._count;
            Array.Copy(_clientIds, dst._clientIds, ClientCount);
        }

        /// <summary>
        /// バッファにシリアライズ
        /// </summary>
        /// <param name="buffer">格納先バッファ</param>
        /// <returns>シリアライズ後のサイズ</returns>
        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var bw = new BinaryWriter(ms);
            
            // Layout is the count as a 4-byte little-endian uint, then five ID bytes, then three
            // zero padding bytes, 12 bytes in all. The buffer must hold at least 12 bytes, or the
            // writer throws.
            bw.Write(_count);
            for (int i = 0; i < ClientCount; i++)
            {
                bw.Write(_clientIds[i]);
            }
            
            // 4バイトアライメント調整
            bw.Write((byte)0);
            bw.Write((byte)0);
            bw.Write((byte)0);
            
            return (int)ms.Position;
        }

        /// <summary>
        /// バッファからデシリアライズ
        /// </summary>
        /// <param name="data">取得元データ</param>
        /// <returns>デシリアライズ後のサイズ</returns>
        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var br = new BinaryReader(ms);
            
            uint count = br.ReadUInt32();
            // A count above five is rejected before any field changes. If data is shorter than 12
            // bytes, a later read throws after _count and some slots have already been
            // overwritten.
            if (count > ClientCount)
            {
                throw new InvalidDataException("Escape client count exceeds capacity.");
            }
            _count = count;
            for (int i = 0; i < ClientCount; i++)
            {
                _clientIds[i] = br.ReadByte();
            }
            
            // アライメント調整分読み飛ばし
            br.ReadByte();
            // Skipping the padding makes the returned size 12, matching Serialize.
            br.ReadByte();
            br.ReadByte();
            
            return (int)ms.Position;
        }

        /// <summary>
        /// シリアライズに必要なサイズを取得
        /// </summary>
        /// <returns>必要なバイト数</returns>
        public int GetSerializedDataSize()
        {
            return 12; // uint(4) + byte[5] + アライメント(3) = 4 + 8 = 12
        }
    }
}
