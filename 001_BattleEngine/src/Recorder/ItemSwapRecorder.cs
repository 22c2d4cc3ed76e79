using System.IO;
using System.Collections.Generic;

using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// アイテム交換情報記録
    /// </summary>
    public class ItemSwapRecorder : IBattleSerializable
    {
        /// <summary>
        /// Keyed by the monster now holding a swapped item; OrgPokeId is the monster the item was
        /// taken from.
        /// </summary>
        private struct SwapItem
        {
            /// <summary>元のポケモンID</summary>
            public byte OrgPokeId;
            
            /// <summary>交換されたアイテムID</summary>
            public ushort ItemId;
        }
        // ポケモンID ⇒ SwapItem
        private readonly Dictionary<byte, SwapItem> _swapTable = new Dictionary<byte, SwapItem>();

        /// <summary>
        /// Item ID 0 means no item, so such swaps are not recorded; the same value fills the
        /// padding in the serialized form.
        /// </summary>
        private const ushort ItemDummyData = 0;
        /// <summary>
        /// Returned by both lookups on a miss, so a monster ID of 0 cannot be told apart from no
        /// match.
        /// </summary>
        private const byte PokeIdInvalid = 0;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            Clear();
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            _swapTable.Clear();
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <param name="src">コピー元</param>
        public void CopyFrom(ItemSwapRecorder src)
        {
            // Passing this same instance leaves it empty, since the table is cleared before it is
            // read.
            Clear();

            foreach (var item in src._swapTable)
            { 
                _swapTable[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// アイテム交換情報、追加
        /// </summary>
        /// <param name="pokeId">ポケモンID</param>
        /// <param name="itemId">交換されたアイテムID</param>
        /// <param name="orgPokeId">交換したポケモンID</param>
        public void SetSwapItem(byte pokeId, ushort itemId, byte orgPokeId)
        {
            // ないなら無視
            if(itemId == ItemDummyData) 
                return;

            // 交換元の情報に戻されてしまう場合は打ち消し合う
            if (_swapTable.TryGetValue(orgPokeId, out SwapItem item) && item.ItemId == itemId)
            {
                // If the giver itself holds this swapped item, its entry is dropped and its origin
                // carried over, so entries point at the first owner. Example: A's item goes to B,
                // giving B→A; B passes it to C, and B→A is replaced by C→A. If the item returns to
                // its first owner, nothing is stored; otherwise any earlier entry for pokeId is
                // overwritten.
                byte firstOwnerId = item.OrgPokeId;
                _swapTable.Remove(orgPokeId);
                if (firstOwnerId == pokeId)
                    return;
                
                // 次の処理への置き換え
                orgPokeId = firstOwnerId;
            }

            // 格納
            _swapTable[pokeId] = new SwapItem
            {
                ItemId = itemId,
                OrgPokeId = orgPokeId
            };
        }

        /// <summary>
        /// もとのポケモンIDからアイテムが交換された相手のポケモンIDを返します
        /// </summary>
        /// <param name="orgPokeId">もとのポケモンID</param>
        /// <param name="orgItemId">もとのアイテムID</param>
        /// <returns>アイテムが交換された相手のポケモンID</returns>
        public byte GetItemSwapByOriginalPokeId(byte orgPokeId, ushort orgItemId)
        {
            // Dictionary enumeration order is unspecified, so when several entries match, which
            // key is returned is not fixed.
            foreach (var item in _swapTable)
            {
                if (item.Value.OrgPokeId == orgPokeId && item.Value.ItemId == orgItemId)
                {
                    return item.Key;
                }
            }
            return PokeIdInvalid;
        }

        /// <summary>
        /// ポケモンID と アイテムID から元のポケモンIDを返します
        /// </summary>
        /// <param name="pokeId">ポケモンID</param>
        /// <param name="itemId">アイテムID</param>
        /// <returns>元のポケモンID（識別不可の場合はPOKEID_INVALID）</returns>
        public byte GetItemSwapPokeId(byte pokeId, ushort itemId)
        {
            if (_swapTable.TryGetValue(pokeId, out SwapItem item) && item.ItemId == itemId)
            {
                return item.OrgPokeId;
            }
            return PokeIdInvalid;
        }

        /// <summary>
        /// バッファにシリアライズ
        /// </summary>
        /// <param name="buffer">格納先バッファ</param>
        /// <returns>シリアライズ後のサイズ</returns>
        public int Serialize(byte[] buffer)
        {
            // Layout, little-endian: 8-byte entry count, then key, origin, item ID and two zero
            // bytes, 6 bytes per entry; three entries take 8 + 3×6 = 26 bytes. Size the buffer
            // with GetSerializedDataSize() on the same table state, since the array cannot grow.
            using var ms = new MemoryStream(buffer);
            using var bw = new BinaryWriter(ms);
            
            long swapTableSize = _swapTable.Count;  // 64ビット符号付き整数
            bw.Write(swapTableSize);
            
            foreach (var item in _swapTable)
            {
                bw.Write(item.Key);                 // byte
                bw.Write(item.Value.OrgPokeId);     // byte
                bw.Write(item.Value.ItemId);        // ushort
                bw.Write(ItemDummyData);            // ushort
            }
            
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
            
            // The table is cleared only after the count is read. A count larger than the data
            // throws EndOfStreamException partway, keeping the entries read so far; a negative
            // count loads nothing.
            long swapTableSize = br.ReadInt64();
            _swapTable.Clear();
            
            for (long i = 0; i < swapTableSize; i++)
            {
                byte key = br.ReadByte();               // byte
                byte orgPokeId = br.ReadByte();         // byte
                ushort itemId = br.ReadUInt16();        // ushort
                br.ReadUInt16();                        // ushort（ダミーデータなので無視）
                
                // A repeated key keeps the last entry read.
                _swapTable[key] = new SwapItem
                {
                    OrgPokeId = orgPokeId,
                    ItemId = itemId
                };
            }            
            return (int)ms.Position;
        }

        /// <summary>
        /// シリアライズに必要なサイズを取得
        /// </summary>
        /// <returns>必要なバイト数</returns>
        public int GetSerializedDataSize()
        {
            // sizeof(long) + sizeOf(swapTable * 6)
            return sizeof(long) + _swapTable.Count * (sizeof(byte) + sizeof(byte) + sizeof(ushort) + sizeof(ushort));
        }
    }
}
