/*
 * Holds the battle units of up to five client parties and keeps two views of them in step: an
 * array of BattleParty objects indexed by client id, and a dictionary from poke id to the unit
 * object that the parties also reference. Units are created in SetParty, AddDaldedor or
 * Deserialize. A unit is a PokeParam when its source type hash equals DaldedorTypeHash, or
 * otherwise comes from the optional IBattleUnitFactory, and is then set up and appended to its
 * client's party. After membership changes, UpdateIllusionTarget recomputes which member a unit
 * with the Iryuuzyon ability displays. Serialize and Deserialize move the whole container through
 * a byte buffer, and the ConvertTo methods write PokeParam source data back into an IUnitParty.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace BattleEngine.Daldedor.Party
{
    using Core.Types;
    using Unit;

    public class DaldedorContainer : IBattleSerializable
    {
        /// <summary>
        /// Source parameters carrying this hash get the built-in PokeParam unit instead of a
        /// factory-made one; Serialize also writes it for units that have no source data, so those
        /// come back as PokeParam.
        /// </summary>
        public const ulong DaldedorTypeHash = 5786926807265661505UL;

        private readonly IDaldedorContainerContext _context;
        /// <summary>
        /// Optional; when null, only members whose hash equals DaldedorTypeHash receive units in
        /// SetParty and Deserialize.
        /// </summary>
        private IBattleUnitFactory _battleUnitFactory;
        /// <summary>
        /// One party per client id; GetFrontUnitData treats client id 5, one past the last slot, as
        /// "no client".
        /// </summary>
        private readonly BattleParty[] _parties = new BattleParty[5];
        /// <summary>
        /// Keyed by poke id; a unit is "active" while it has an entry here, and the same object is
        /// the member held in its client's party.
        /// </summary>
        private readonly Dictionary<byte, BattleUnit> _activeUnitParam = new Dictionary<byte, BattleUnit>();
        /// <summary>
        /// Fixed per-unit header in the serialized stream: 8-byte type hash plus one byte each for
        /// poke id, client id, member index and padding.
        /// </summary>
        private const int SerializeUnitDataSize = 12;

        public DaldedorContainer(IDaldedorContainerContext context, IBattleUnitFactory battleUnitFactory = null)
        {
            _context = context;
            _battleUnitFactory = battleUnitFactory;
            for (int i = 0; i < _parties.Length; i++)
            {
                _parties[i] = new BattleParty();
            }
        }

        // 状態のクリア
        public void Clear()
        {
            for (int i = 0; i < _parties.Length; i++)
            {
                _parties[i].Initialize();
            }
            _activeUnitParam.Clear();
        }

        /// <summary>
        /// Drops only the dictionary entry; removing the unit from its party is done separately in
        /// RemoveUnitParam.
        /// </summary>
        private void InactivateUnitParam(byte pokeId) 
        {
            _activeUnitParam.Remove(pokeId);
        }

        /// <summary>
        /// Deep-copies another container: units are cloned first, then each party is rebuilt in the
        /// source's member order by looking up the clone by id, so the parties here reference the
        /// clones, not the source's units. Every member id in the source parties must be in the
        /// source dictionary, or GetUnitParam asserts or throws. The factory reference is shared,
        /// not copied.
        /// </summary>
        public void CopyFrom(DaldedorContainer src)
        {
            _activeUnitParam.Clear();
            foreach (var pair in src._activeUnitParam)
            {
                _activeUnitParam[pair.Key] = pair.Value.Clone();
            }
            for (byte i = 0; i < _parties.Length; i++)
            {
                var party = _parties[i];
                var srcParty = src._parties[i];
                party.Initialize();
                for (int j = 0; j < srcParty.GetMemberCount(); j++)
                {
                    var unit = srcParty.GetMemberDataConst((byte)j);
                    if (unit == null) continue;
                    var pokeID = unit.GetID();
                    party.AddMember(GetUnitParam(pokeID));
                }
            }
            _battleUnitFactory = src._battleUnitFactory;
        }

        // パーティ
        // ・登録
        public void SetParty(byte clientId, IUnitParty srcParty, in PartyDesc partyDesc)
        {
            var memberIdx = 0u;
            var memberCount = srcParty.GetMemberCount();
            while (memberIdx < memberCount)
            {
                var pokeId = _context.CreatePokeId(clientId, memberIdx);
                var srcParam = srcParty.GetMemberPointer(memberIdx);
                var typeHash = srcParam.GetTypeHash();
                if (typeHash == DaldedorTypeHash)
                {
                    _activeUnitParam[pokeId] = new PokeParam(_context.GetFieldStatus());
                }
                else if (_battleUnitFactory != null)
                {
                    _activeUnitParam[pokeId] = _battleUnitFactory.CreateBattleUnit(srcParam.GetTypeHash(), _context.GetFieldStatus());
                }
                else
                {
                    ++memberIdx;
                    continue;
                }
                AddUnitParam(clientId, pokeId, srcParam, partyDesc.PokeDescs[memberIdx]);
                ++memberIdx;
            }
            UpdateIllusionTarget(clientId);
            _parties[clientId].MoveAlivePokeToFirst();
        }

        /// <summary>
        /// Returns false without changes when the party is full. The new member's id is derived
        /// from the current member count, and it is always built as a PokeParam whatever the
        /// source's type hash.
        /// </summary>
        public bool AddDaldedor(byte clientId, IUnitSourceParameter srcParam, in PokeDesc pokeDesc)
        {
            var party = GetPartyData(clientId);
            if (party.IsFull()) return false;

            // パラメータ設定
            var memberIdx = party.GetMemberCount();
            var pokeId = _context.CreatePokeId(clientId, memberIdx);
            _activeUnitParam[pokeId] = new PokeParam(_context.GetFieldStatus());
            AddUnitParam(clientId, pokeId, srcParam, pokeDesc);
            UpdateIllusionTarget(clientId);
            return true;
        }

        /// <summary>
        /// Does nothing when the id has no entry or a null unit.
        /// </summary>
        public void RemoveDaldedor(byte clientId, byte pokeId)
        {
            if (!IsExistDaldedor(pokeId)) return;
            RemoveUnitParam(clientId, pokeId);
            UpdateIllusionTarget(clientId);
        }

        // ユニットのセットアップと登録、有効状態変更
        private void AddUnitParam(byte clientId, byte pokeId, IUnitSourceParameter srcParam, in PokeDesc pokeDesc)
        {
            SetupUnitParam(_activeUnitParam[pokeId], pokeId, srcParam, pokeDesc);
            _parties[clientId].AddMember(_activeUnitParam[pokeId]);
        }
        private void RemoveUnitParam(byte clientId, byte pokeId)
        {
            if (_activeUnitParam.TryGetValue(pokeId, out var data))
            {
                _parties[clientId].RemoveMember(data);
            }
            InactivateUnitParam(pokeId);
        }

        private static void SetupUnitParam(BattleUnit unitParam, byte pokeId, IUnitSourceParameter srcParam, in PokeDesc pokeDesc)
        {
            var setupParam = new SetupParam
            {
                UnitSourceParameter = srcParam,
                PokeID = pokeId,
                Desc = pokeDesc
            };
            unitParam.Setup(setupParam);
        }

        // イリュージョンターゲット位置の更新
        public void UpdateIllusionTarget(byte clientId)
        {
            var party = _parties[clientId];
            // Only slots before the target index are scanned. For a target at index 3, slots 0 to
            // 2 are checked, and each PokeParam among them whose effective TokuseiNo is Iryuuzyon
            // gets the target member's id as its view source. An index of 0 or less changes
            // nothing.
            var targetPokePos = party.GetIllusionTargetMemberIndex();
            if (targetPokePos > 0)
            {
                for (int i = 0; i < targetPokePos; i++)
                {
                    var pokeId = _context.GetClientPokeId(clientId, (uint)i);
                    if (!_activeUnitParam.TryGetValue(pokeId, out var unit) || unit == null) continue;

                    if (unit is PokeParam pokeParam)
                    {
                        if (pokeParam.GetEffectiveTokuseiNo() == TokuseiNo.Iryuuzyon)
                        {
                            // イリュージョンの所持者を判定
                            var targetData = party.GetMemberDataConst((byte)targetPokePos);
                            if (targetData == null) continue;
                            var targetId = targetData.GetID();
                            unit.SetViewSrcPokeID(targetId);
                        }
                    }
                }
            }
        }

        // パーティデータの取得
        public BattleParty GetPartyData(uint clientId)
        {
            // The assert runs only in debug builds; otherwise an id of 5 or more throws from the
            // array access.
            Debug.Assert(clientId < 5u);
            return _parties[(int)clientId];
        }

        // ポケモンパラメータ取得（クライアント基準）
        public BattleUnit GetClientUnitData(byte clientId, byte memberIdx)
        {
            // Unlike GetPartyData, an out-of-range client id yields null instead of failing.
            if (clientId >= _parties.Length) return null;

            var party = _parties[clientId];
            return party.GetMemberData(memberIdx);
        }

        // ポケモンパラメータ取得（クライアント基準）
        public PokeParam GetClientPokeData(byte clientId, byte memberIdx)
        {
            return GetClientUnitData(clientId, memberIdx) as PokeParam;
        }

        // ポケモンパラメータ取得（ＩＤ基準
        // ・有効ポケモンとして保持されている前提で取得する
        public BattleUnit GetUnitParam(byte pokeId)
        {
            // A missing id fails the assert in debug builds; in other builds the dictionary
            // indexer throws KeyNotFoundException.
            Debug.Assert(_activeUnitParam.ContainsKey(pokeId), $"invalid pokeID({pokeId})");
            return _activeUnitParam[pokeId];
        }

        // ポケモンパラメータ取得（ＩＤ基準
        // ・有効ポケモンとして保持されている前提で取得する
        public PokeParam GetPokeParam(byte pokeId)
        {
            return GetUnitParam(pokeId) as PokeParam;
        }

        // ポケモンパーティインデックス取得（ＩＤ基準
        public int FindDaldedor(byte clientId, byte pokeId)
        {
            var party = _parties[clientId];
            var memberCount = party.GetMemberCount();
            // Linear search by id over the party's current order; returns -1 when no member
            // matches.
            for (uint i = 0; i < memberCount; i++)
            {
                var data = party.GetMemberDataConst((byte)i);
                if (data != null && data.GetID() == pokeId) return (int)i;
            }

            return -1;
        }

        public bool IsExistDaldedor(byte pokeId)
        {
            return _activeUnitParam.ContainsKey(pokeId) && _activeUnitParam[pokeId] != null;
        }

        // 見栄え用の元ポケモンパラメータ取得（ＩＤ基準
        public BattleUnit GetViewSrcUnitParam(byte pokeId)
        {
            // Follows the unit's view-source id to another active unit; returns null when either
            // the unit or its view source is absent.
            if (!_activeUnitParam.TryGetValue(pokeId, out var data) || data == null) return null;
            var viewSrcPokeId = data.GetViewSrcPokeID();
            if (!_activeUnitParam.TryGetValue(viewSrcPokeId, out var viewSrcData)) return null;
            return viewSrcData;
        }

        // 見栄え用の元ポケモンパラメータ取得（ＩＤ基準
        public PokeParam GetViewSrcPokeParam(byte pokeId)
        {
            return GetViewSrcUnitParam(pokeId) as PokeParam;
        }

        // データ変換関連
        // ・最新のポケモンパラメータをポケモンデータ化する
        public void ConvertToPokeParty(IUnitParty dstParty, byte clientId, bool defaultForm)
        {
            // パーティにメンバーが登録できるパーティを受け取る前提です
            var party = GetPartyData(clientId);
            // Members are exported in the party's current order, replacing whatever dstParty held.
            var memberCount = party.GetMemberCount();
            dstParty.Clear();
            for (uint memberIdx = 0; memberIdx < memberCount; memberIdx++)
            {
                ConvertToPokeParamAndAddPokeParty(dstParty, party, (byte)memberIdx);
            }
        }

        // 戦闘中のインデックスで出力
        public void ConvertToPokePartyByStartingOrder(IUnitParty dstParty, byte clientId, byte[] fightPokeIdx)
        {
            // パーティにメンバーが登録できるパーティを受け取る前提です
            var party = GetPartyData(clientId);
            var memberCount = party.GetMemberCount();
            dstParty.Clear();
            for (uint i = 0; i < memberCount; i++)
            {
                var pokeId = _context.GetClientPokeId(clientId, i);
                for (uint j = 0; j < memberCount; j++)
                {
                    var data = party.GetMemberData((byte)j);
                    if (data != null && data.GetID() == pokeId)
                    {
                        ConvertToPokeParamAndAddPokeParty(dstParty, party, (byte)j);
                        fightPokeIdx[i] = data.GetBtlInFlag() ? (byte)1 : (byte)0;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only PokeParam units are exported: their state is reflected into the source data first,
        /// and that source object is what gets appended. Other unit types and null members add
        /// nothing.
        /// </summary>
        private static void ConvertToPokeParamAndAddPokeParty(IUnitParty dstParty, BattleParty btlParty, byte memberIdx)
        {
            var unitData = btlParty.GetMemberData(memberIdx);
            if (unitData == null) return;
            if (unitData is PokeParam pokeParam)
            {
                pokeParam.ReflectToPP(true);

                // リフレクトした内容を パーティに追加する
                var srcPP = pokeParam.GetSrcData();
                if (srcPP != null)
                {
                    dstParty.AddMember(srcPP);
                }
            }
        }

        // ポケモン取得（正面ポジションオブジェクト基準）
        public BattleUnit GetFrontUnitData(PokePosition pos)
        {
            // 位置からクライアントIDとインデックスを取得
            _context.BtlPosToClientIdAndPosIdx(pos, out var clientId, out var posIdx);
            // Client id 5 is checked before the array bound, so both it and any larger id return
            // null.
            if (clientId == 5) return null;
            if (clientId >= _parties.Length) return null;

            var party = _parties[clientId];
            var memberCount = party.GetMemberCount();

            // posIdx is used directly as a party member index, so front positions map onto the
            // first members of the current order.
            if (posIdx < memberCount)
            {
                return party.GetMemberDataConst(posIdx);
            }
            return null;
        }
        
        public PokeParam GetFrontPokeData(PokePosition pos)
        {
            return GetFrontUnitData(pos) as PokeParam;
        }

        public byte GetFrontPokeID(PokePosition pos)
        {
            var data = GetFrontUnitData(pos);
            if (data!= null) return data.GetID();
            // 0 is returned when no unit stands at the position.
            return 0;
        }

        /// データシリアライズ 
        /// シリアライズに必要なデータサイズを返す
		public int Serialize(byte[] buffer)
        {
            // The stream wraps the caller's buffer at a fixed size, so the buffer must hold at
            // least GetSerializedDataSize bytes; writing past its end throws.
            using var ms = new MemoryStream(buffer, writable: true);
            using var bw = new BinaryWriter(ms);
            // Non-null members are counted in a separate pass because the 8-byte count must
            // precede the records.
            var num = 0L;
            foreach (var countParty in this._parties)
            {
                for (var j = 0; j < countParty.GetMemberCount(); j++)
                {
                    if (countParty.GetMemberDataConst((byte)j) != null) num++;
                }
            }
            bw.Write(num);
        
            for (byte clientId = 0; clientId < this._parties.Length; clientId++)
            {
                var party = this._parties[clientId];
                for (var memberIdx = 0; memberIdx < party.GetMemberCount(); memberIdx++)
                {
                    var unitData = party.GetMemberDataConst((byte)memberIdx);
                    if (unitData == null) continue;
                    var pokeID = unitData.GetID();
                    var unitSourceParameter = unitData.GetSrcData();
                
                    // TypeHash
                    var typeHash = unitSourceParameter?.GetTypeHash() ?? DaldedorTypeHash;
                    // Each record is the 12-byte header, then the source bytes, then the unit
                    // bytes. Neither block has a length prefix, so Deserialize relies on freshly
                    // created objects reporting the same GetSerializedDataSize.
                    bw.Write(typeHash);

                    bw.Write(pokeID);
                    bw.Write(clientId);
                    bw.Write((byte)memberIdx);
                    bw.Write((byte)0);

                    // ユニットソースデータ
                    if (unitSourceParameter != null)
                    {
                        var size = unitSourceParameter.GetSerializedDataSize();
                        if (size > 0)
                        {
                            var data = new byte[size];
                            unitSourceParameter.Serialize(data);
                            bw.Write(data);
                        }
                    }
                
                    // ユニットデータ
                    var unitDataSize = unitData.GetSerializedDataSize();
                    if (unitDataSize > 0)
                    {
                        var data = new byte[unitDataSize];
                        unitData.Serialize(data);
                        bw.Write(data);
                    }
                }
            }

            // The stream position equals the number of bytes written.
            return (int)ms.Position;
        }
        
        /// データデシリアライズ
        /// デシリアライズに消費したデータサイズを返す
		public int Deserialize(byte[] data)
        {
            using var ms = new MemoryStream(data, writable: false);
            using var br = new BinaryReader(ms);
            // Every record is at least SerializeUnitDataSize bytes, which bounds the count. For a
            // 100-byte buffer, 92 bytes remain after the count, so at most 92 / 12 = 7 units are
            // accepted.
            var num = br.ReadInt64();
            if (num < 0 || num > (ms.Length - ms.Position) / SerializeUnitDataSize)
            {
                throw new InvalidDataException($"invalid unit count({num})");
            }
            // Clearing happens only after the count passes, so a rejected count leaves the current
            // state intact.
            this.Clear();
            // Party descriptors are not in the stream; every restored unit is set up with the same
            // default descriptor.
            var pokeDesc = PokeDesc.CreateDefault();
            for (var i = 0; i < num; i++)
            {
                // TypeHash
                var typeHash = br.ReadUInt64();

                // pokeId
                var pokeId = br.ReadByte();

                // clientId
                var clientId = br.ReadByte();
                if (clientId >= this._parties.Length)
                {
                    throw new InvalidDataException($"invalid clientID({clientId})");
                }
                
                // memberIdx
                var memberIdx = br.ReadByte();

                // padding
                br.ReadByte();

                IUnitSourceParameter unitSourceParameter = null;
                if (typeHash == DaldedorTypeHash)
                {
                    // A Daldedor-type source still comes from the factory when one exists, and
                    // otherwise falls back to DaldedorSource.
                    unitSourceParameter = CreateDefaultDaldedorSourceParameter();
                    this._activeUnitParam[pokeId] = new PokeParam(this._context.GetFieldStatus());
                }
                else if (this._battleUnitFactory != null)
                {
                    unitSourceParameter = this._battleUnitFactory.CreateUnitSourceParameter(typeHash);
                    this._activeUnitParam[pokeId] = this._battleUnitFactory.CreateBattleUnit(typeHash, this._context.GetFieldStatus());
                }
                
                // ユニットソースデータ
                if (unitSourceParameter != null)
                {
                    var size = unitSourceParameter.GetSerializedDataSize();
                    if (size > 0)
                    {
                        var temp = br.ReadBytes(size);
                        unitSourceParameter.Deserialize(temp);
                    }
                }

                // Setup and party insertion happen before the unit's own bytes are read, so the
                // saved unit state is applied on top of the freshly set-up unit.
                if (unitSourceParameter != null)
                {
                    AddUnitParam(clientId, pokeId, unitSourceParameter, in pokeDesc);
                }

                // ユニットデータ
                if (this._activeUnitParam.TryGetValue(pokeId, out var unit))
                {
                    var unitDataSize = unit.GetSerializedDataSize();
                    if (unitDataSize > 0)
                    {
                        var temp = br.ReadBytes(unitDataSize);
                        unit.Deserialize(temp);
                    }
                }
            }
            
            // Illusion targets depend on final party contents, so they are recomputed only after
            // every record is restored.
            for (byte i = 0; i < _parties.Length; ++i)
            {
                UpdateIllusionTarget(i);
            }

            // The stream position equals the number of bytes consumed.
            return (int)ms.Position;
        }

        /// シリアライズに必要なデータサイズを返す
        public int GetSerializedDataSize()
        {
            // Sums the 8-byte count plus, for each dictionary entry, the 12-byte header, source
            // bytes and unit bytes; it walks the active-unit dictionary rather than the parties
            // that Serialize walks.
            var size = sizeof(long);
            foreach (var data in _activeUnitParam)
            {
                size += SerializeUnitDataSize;
                
                var sourceParameter = data.Value.GetSrcData();
                if (sourceParameter != null)
                {
                    size += sourceParameter.GetSerializedDataSize(); 
                }
                size += data.Value.GetSerializedDataSize();
            }
            return size;
        }

        /// <summary>
        /// Lets a supplied factory provide the source object for DaldedorTypeHash; without a
        /// factory a plain DaldedorSource is used.
        /// </summary>
        private IUnitSourceParameter CreateDefaultDaldedorSourceParameter()
        {
            if (_battleUnitFactory != null)
            {
                return _battleUnitFactory.CreateUnitSourceParameter(DaldedorTypeHash);
            }
            return new DaldedorSource();
        }
    }
}
