/*
 * Tracks what each of up to five clients has revealed about the six members of its party, keeping
 * one record per client and party slot. PublishDaldedor fills a slot once, and later updates find
 * the slot by its battle id rather than by slot index. For out-of-range indices or unfilled slots,
 * the getters return fixed defaults instead of failing. The status condition is not stored here;
 * it is fetched through a delegate set from outside. The records serialize to a fixed 270-byte
 * block, with the four flags packed into one 16-bit field.
 */
using System;
using System.IO;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Recorder
{
    /// <summary>
    /// 参加クライアントの公開情報管理クラス。
    /// 相手ポケモンの外見情報（DevNo・FormNo・性別・レベル・アイテム有無等）を管理する。
    /// </summary>
    public class ClientPublicInformation : IBattleSerializable
    {
        /// <summary>
        /// This is a value type, so reading it from the array yields a copy; the setters assign
        /// through the array element so that the stored record changes.
        /// </summary>
        private struct DaldedorInfo
        {
            public byte BattlePokeId;
            public DevNo DevNo;
            public FormNo FormNo;
            public Sex Sex;
            public byte Level;
            public bool HaveItem;
            public bool IsAppearedOnBattleField;
            public bool IsOpenTokusei;
            public bool IsEgg;
        }

        private const int ClientCount = 5;
        private const int PartyMemberMax = 6;
        /// <summary>
        /// A BattlePokeId of 0 marks a slot as unpublished for PublishDaldedor.
        /// </summary>
        private const byte PokeIdInvalid = 0;

        /// <summary>
        /// Indexed as [clientId, party slot].
        /// </summary>
        private readonly DaldedorInfo[,] _clientParty = new DaldedorInfo[ClientCount, PartyMemberMax];

        // 状態異常取得委譲（外部から差し込む）
        public Func<byte, PokeSick> GetPokeSickByPokeId { get; set; }

        public ClientPublicInformation()
        {
            Initialize();
        }

        public void Initialize()
        {
            for (int c = 0; c < ClientCount; c++)
            {
                for (int p = 0; p < PartyMemberMax; p++)
                {
                    // Level starts at 1 here, but GetDaldedorLevel still reports 0 for such a
                    // slot, because GetByMemberIndex treats DevNo.Null as empty.
                    _clientParty[c, p] = new DaldedorInfo
                    {
                        BattlePokeId = PokeIdInvalid,
                        DevNo = DevNo.Null,
                        FormNo = FormNo.None,
                        Sex = Sex.Unknown,
                        Level = 1,
                        HaveItem = false,
                        IsAppearedOnBattleField = false,
                        IsOpenTokusei = false,
                        IsEgg = false,
                    };
                }
            }
        }

        public void CopyFrom(ClientPublicInformation src)
        {
            System.Buffer.BlockCopy(new byte[0], 0, new byte[0], 0, 0);
            // Element assignment copies each struct by value, so later changes to src do not reach
            // this instance.
            for (int c = 0; c < ClientCount; c++)
                for (int p = 0; p < PartyMemberMax; p++)
                    _clientParty[c, p] = src._clientParty[c, p];
        }

        // ---- 公開情報取得メソッド ----

        /// <summary>DALDEDORIDを取得する。</summary>
        public byte GetDaldedorId(byte clientId, byte memberIndex)
        {
            var info = GetByMemberIndex(clientId, memberIndex);
            // Yields PokeIdInvalid (0) when the indices are out of range or the slot has no DevNo.
            return info?.BattlePokeId ?? PokeIdInvalid;
        }

        /// <summary>DevNoを取得する。</summary>
        public DevNo GetDaldedorDevNo(byte clientId, byte memberIndex)
        {
            var info = GetByMemberIndex(clientId, memberIndex);
            return info?.DevNo ?? DevNo.Null;
        }

        /// <summary>FormNoを取得する。</summary>
        public FormNo GetDaldedorFormNo(byte clientId, byte memberIndex)
        {
            var info = GetByMemberIndex(clientId, memberIndex);
            return info?.FormNo ?? FormNo.None;
        }

        /// <summary>性別を取得する。</summary>
        public Sex GetDaldedorSex(byte clientId, byte memberIndex)
        {
            var info = GetByMemberIndex(clientId, memberIndex);
            return info?.Sex ?? Sex.Unknown;
        }

        /// <summary>レベルを取得する。</summary>
        public byte GetDaldedorLevel(byte clientId, byte memberIndex)
        {
            var info = GetByMemberIndex(clientId, memberIndex);
            return info?.Level ?? 0;
        }

        /// <summary>状態異常を取得する（外部から差し込まれた委譲を使用）。</summary>
        public PokeSick GetDaldedorSick(byte clientId, byte memberIndex)
        {
            byte pokeId = GetDaldedorId(clientId, memberIndex);
            // With no delegate set, or for a slot without a battle id, the status is reported as
            // PokeSick.None instead of being looked up.
            if (pokeId == PokeIdInvalid || GetPokeSickByPokeId == null)
                return PokeSick.None;
            return GetPokeSickByPokeId(pokeId);
        }

        /// <summary>アイテム所持フラグを取得する。</summary>
        public bool HaveDaldedorItem(byte clientId, byte memberIndex)
        {
            var info = GetByMemberIndex(clientId, memberIndex);
            return info?.HaveItem ?? false;
        }

        /// <summary>タマゴフラグを取得する。</summary>
        public bool IsDaldedorEgg(byte clientId, byte memberIndex)
        {
            var info = GetByMemberIndex(clientId, memberIndex);
            return info?.IsEgg ?? false;
        }

        /// <summary>場に出たフラグを取得する。</summary>
        public bool IsDaldedorAppearedOnBattleField(byte clientId, byte memberIndex)
        {
            var info = GetByMemberIndex(clientId, memberIndex);
            return info?.IsAppearedOnBattleField ?? false;
        }

        /// <summary>とくせい公開フラグを取得する。</summary>
        public bool IsDaldedorOpenTokusei(byte clientId, byte battlePokeId)
        {
            // Unlike the other getters, this looks the member up by battle id and does not check
            // DevNo; an id of 0 matches the first slot still holding PokeIdInvalid.
            var info = GetByBattlePokeId(clientId, battlePokeId);
            return info?.IsOpenTokusei ?? false;
        }

        // ---- 公開情報更新メソッド ----

        /// <summary>ポケモンの情報を公開する。</summary>
        public void PublishDaldedor(
            byte clientId, byte memberIndex,
            byte battlePokeId, DevNo devNo, FormNo formNo,
            Sex sex, byte level, bool haveItem, bool isEgg)
        {
            // Out-of-range client or slot indices are ignored without any signal to the caller.
            if (clientId >= ClientCount || memberIndex >= PartyMemberMax) return;

            // 未公開のスロットのみ設定
            if (_clientParty[clientId, memberIndex].BattlePokeId != PokeIdInvalid) return;

            // A slot counts as filled once its BattlePokeId is nonzero, so a second publish to it
            // is dropped, while publishing with battlePokeId 0 leaves the slot open to be
            // overwritten. IsAppearedOnBattleField and IsOpenTokusei are not set here and keep
            // their current values.
            _clientParty[clientId, memberIndex].BattlePokeId = battlePokeId;
            _clientParty[clientId, memberIndex].DevNo = devNo;
            _clientParty[clientId, memberIndex].FormNo = formNo;
            _clientParty[clientId, memberIndex].Sex = sex;
            _clientParty[clientId, memberIndex].Level = level;
            _clientParty[clientId, memberIndex].HaveItem = haveItem;
            _clientParty[clientId, memberIndex].IsEgg = isEgg;
        }

        /// <summary>場に出たフラグを設定する。</summary>
        public void SetDaldedorAppearedOnBattleField(byte clientId, byte battlePokeId)
        {
            // Each setter finds the slot by battle id within the client's party; when no slot
            // matches or the client is out of range, the update is skipped.
            int idx = FindByBattlePokeIdIndex(clientId, battlePokeId);
            if (idx >= 0) _clientParty[clientId, idx].IsAppearedOnBattleField = true;
        }

        /// <summary>アイテム所持フラグを設定する。</summary>
        public void SetDaldedorHaveItem(byte clientId, byte battlePokeId, bool haveItem)
        {
            int idx = FindByBattlePokeIdIndex(clientId, battlePokeId);
            if (idx >= 0) _clientParty[clientId, idx].HaveItem = haveItem;
        }

        /// <summary>フォルムを設定する。</summary>
        public void SetDaldedorFormNo(byte clientId, byte battlePokeId, FormNo formNo)
        {
            int idx = FindByBattlePokeIdIndex(clientId, battlePokeId);
            if (idx >= 0) _clientParty[clientId, idx].FormNo = formNo;
        }

        /// <summary>とくせい公開フラグを設定する。</summary>
        public void SetDaldedorOpenTokusei(byte clientId, byte battlePokeId)
        {
            int idx = FindByBattlePokeIdIndex(clientId, battlePokeId);
            if (idx >= 0) _clientParty[clientId, idx].IsOpenTokusei = true;
        }

        // ---- 内部ヘルパー ----

        private DaldedorInfo? GetByMemberIndex(byte clientId, byte memberIndex)
        {
            // An empty slot is recognised by DevNo.Null, the value Initialize writes, rather than
            // by its battle id.
            if (clientId >= ClientCount || memberIndex >= PartyMemberMax) return null;
            var info = _clientParty[clientId, memberIndex];
            if (info.DevNo == DevNo.Null) return null;
            return info;
        }

        private DaldedorInfo? GetByBattlePokeId(byte clientId, byte battlePokeId)
        {
            if (clientId >= ClientCount) return null;
            for (int p = 0; p < PartyMemberMax; p++)
            {
                // Returns the first match in slot order, as a copy of the record.
                if (_clientParty[clientId, p].BattlePokeId == battlePokeId)
                    return _clientParty[clientId, p];
            }
            return null;
        }

        private int FindByBattlePokeIdIndex(byte clientId, byte battlePokeId)
        {
            // Returns the slot index, or -1, which the setters use as the signal to skip.
            if (clientId >= ClientCount) return -1;
            for (int p = 0; p < PartyMemberMax; p++)
            {
                if (_clientParty[clientId, p].BattlePokeId == battlePokeId)
                    return p;
            }
            return -1;
        }

        // ---- IBattleSerializable ----

        public int Serialize(byte[] buffer)
        {
            using var ms = new MemoryStream(buffer);
            using var w = new BinaryWriter(ms);

            // Entries are written client by client and slot by slot, the same order Deserialize
            // reads them.
            for (int c = 0; c < ClientCount; c++)
            {
                for (int p = 0; p < PartyMemberMax; p++)
                {
                    var pi = _clientParty[c, p];
                    w.Write(pi.BattlePokeId);
                    // DevNo and FormNo are written as 16-bit values, so their values must fit in a
                    // ushort to survive the round trip.
                    w.Write((ushort)pi.DevNo);
                    w.Write((ushort)pi.FormNo);
                    w.Write((byte)pi.Sex);
                    w.Write(pi.Level);

                    // The flags pack into the low four bits; e.g. a member that holds an item and
                    // has appeared on the field gives 0x01 | 0x02 = 0x03.
                    ushort bits = 0;
                    if (pi.HaveItem) bits |= 0x01;
                    if (pi.IsAppearedOnBattleField) bits |= 0x02;
                    if (pi.IsOpenTokusei) bits |= 0x04;
                    if (pi.IsEgg) bits |= 0x08;
                    w.Write(bits);
                }
            }

            return (int)ms.Position;
        }

        public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data);
            using var r = new BinaryReader(ms);

            for (int c = 0; c < ClientCount; c++)
            {
                for (int p = 0; p < PartyMemberMax; p++)
                {
                    _clientParty[c, p].BattlePokeId = r.ReadByte();
                    _clientParty[c, p].DevNo = (DevNo)r.ReadUInt16();
                    _clientParty[c, p].FormNo = (FormNo)r.ReadUInt16();
                    _clientParty[c, p].Sex = (Sex)r.ReadByte();
                    _clientParty[c, p].Level = r.ReadByte();

                    // Bits above 0x08 are ignored when unpacking.
                    ushort bits = r.ReadUInt16();
                    _clientParty[c, p].HaveItem = (bits & 0x01) != 0;
                    _clientParty[c, p].IsAppearedOnBattleField = (bits & 0x02) != 0;
                    _clientParty[c, p].IsOpenTokusei = (bits & 0x04) != 0;
                    _clientParty[c, p].IsEgg = (bits & 0x08) != 0;
                }
            }

            // Returns the bytes consumed, which is 270 for a full block.
            return (int)ms.Position;
        }

        /// <summary>
        /// 5 clients × 6 slots × 9 bytes = 270, which has to match what Serialize writes.
        /// </summary>
        public int GetSerializedDataSize()
        {
            // 1 entry: byte(1)+ushort(2)+ushort(2)+byte(1)+byte(1)+ushort(2) = 9 bytes
            return ClientCount * PartyMemberMax * 9;
        }
    }
}
