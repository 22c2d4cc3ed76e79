/*
 * Keeps every registered event factor in one list that is always in call order, so readers walk it
 * front to back without sorting. Insertion finds its place by priority and sub-priority, lookups
 * scan the list by type and dependent ID, and clearing marks each factor removed before dropping
 * it. The list can be copied as clones, or packed into a fixed-width byte layout and rebuilt. On
 * rebuild, handler tables are looked up again from the registered type and sub-ID instead of being
 * stored.
 */
using System;
using System.Collections.Generic;
using BattleEngine.BattleEnv;
using BattleEngine.Core.Types;
using BattleEngine.Event.Handler;
using BattleEngine.Daldedor.Unit;
using BattleEngine.Field;
using static BattleEngine.Event.ConstantValuesEvent;

namespace BattleEngine.Event
{
    /// <summary>
    /// 登録済みイベントファクターの箱。ファクターは呼び出し順 (優先度の小さい順、同じ優先度なら
    /// サブ優先度の大きい順、それも同じなら登録順) に並ぶ。
    /// </summary>
    public sealed class EventFactorContainer : IEventFactorContainer
    {
        private readonly List<EventFactor> _factors = new();

        /// <summary>呼び出し順に並んだ全ファクター</summary>
        public IReadOnlyList<EventFactor> GetFactors() => _factors;

        /// <summary>呼び出し順を保って追加する。満杯なら false</summary>
        public bool AddFactor(EventFactor factor)
        {
            // Capacity is EVENT_FACTOR_MAX (128). A full container rejects the factor and changes
            // nothing.
            if (_factors.Count >= EVENT_FACTOR_MAX) return false;
            int index = _factors.Count;
            // The new factor goes before the first factor it outranks, and ties on both keys never
            // outrank, so equal factors keep registration order. Example: list (pri 1, sub 5), (1,
            // 3), (2, 0) and new (1, 3). It does not go before the first (3 > 5 is false) or the
            // second (3 > 3 is false), but does go before the third (1 < 2), so it lands at index
            // 2.
            for (int i = 0; i < _factors.Count; i++)
            {
                if (IsCalledBefore(factor, _factors[i]))
                {
                    index = i;
                    break;
                }
            }
            _factors.Insert(index, factor);
            return true;
        }

        public bool RemoveFactor(EventFactor factor) => _factors.Remove(factor);

        private static bool IsCalledBefore(EventFactor a, EventFactor b)
        {
            // A lower priority value runs first. Only on equal priority does the larger
            // sub-priority go first.
            if (a.GetPriority() != b.GetPriority()) return a.GetPriority() < b.GetPriority();
            return a.GetSubPriority() > b.GetSubPriority();
        }

        /// <summary>指定の種類で最初のファクター</summary>
        public EventFactor? SeekFactor(EventFactorType type)
        {
            foreach (var f in _factors)
            {
                if (f.GetFactorType() == type) return f;
            }
            return null;
        }

        /// <summary>指定の種類・依存ID で最初のファクター</summary>
        public EventFactor? SeekFactor(EventFactorType type, uint dependId)
        {
            foreach (var f in _factors)
            {
                if (f.GetFactorType() == type && f.GetDependID() == dependId) return f;
            }
            return null;
        }

        /// <summary>
        /// factor の次にある同じ種類のファクター。forward なら依存IDを問わず、そうでなければ同じ
        /// 依存IDのものだけを辿る。factor が箱に無ければ null。
        /// </summary>
        public EventFactor? GetNextFactor(EventFactor factor, bool forward)
        {
            int index = _factors.IndexOf(factor);
            if (index < 0) return null;
            for (int i = index + 1; i < _factors.Count; i++)
            {
                var f = _factors[i];
                // Types are compared by current type, so an isolated factor chains only to other
                // isolated factors.
                if (f.GetFactorType() != factor.GetFactorType()) continue;
                if (forward || f.GetDependID() == factor.GetDependID()) return f;
            }
            return null;
        }

        public void Clear()
        {
            // Each factor is marked before the list is emptied so that a handler list already
            // collected from it can see it is gone.
            foreach (var f in _factors) f.MarkRemoved();
            _factors.Clear();
        }

        public void CopyFrom(IEventFactorContainer src)
        {
            Clear();
            // A source of another implementation leaves this container empty. The clones start
            // unremoved and share handler tables with the originals.
            if (src is not EventFactorContainer container) return;
            foreach (var f in container._factors) _factors.Add(f.CloneFactor());
        }

        // --- シリアライズ ---
        // 1ファクター = 登録種類, 種類, 状態フラグ, スキップチェックID(2), サブID(2), 優先度,
        // サブ優先度(4), 依存ID(4), ワーク(4 * EVENT_HANDLER_WORK_ELEMS)。
        // ハンドラテーブルは登録種類とサブIDから引き直す。
        private const int FactorDataSize = 1 + 1 + 1 + 2 + 2 + 1 + 4 + 4 + 4 * EVENT_HANDLER_WORK_ELEMS;

        /// <summary>
        /// Each factor takes 48 bytes after a 2-byte count, so three factors need 2 + 3 × 48 = 146
        /// bytes. The buffer passed to Serialize must be at least this long.
        /// </summary>
        public int GetSerializedDataSize() => 2 + _factors.Count * FactorDataSize;

        public int Serialize(byte[] buffer)
        {
            int offset = 0;
            BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 2), (ushort)_factors.Count);
            offset += 2;
            foreach (var f in _factors)
            {
                buffer[offset++] = (byte)f.GetRegisteredType();
                buffer[offset++] = (byte)f.GetFactorType();
                // In the flags byte, bit 0 is sleeping, bit 1 is temporary item and bit 2 is
                // isolated. The removed state is not stored.
                buffer[offset++] = (byte)((f.IsSleep() ? 1 : 0) | (f.IsTmpItem() ? 2 : 0) | (f.IsIsolateMode() ? 4 : 0));
                BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 2), (ushort)f.GetSkipCheckHandler());
                offset += 2;
                BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 2), f.GetSubID());
                offset += 2;
                buffer[offset++] = (byte)f.GetPriority();
                BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 4), f.GetSubPriority());
                offset += 4;
                BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 4), f.GetDependID());
                offset += 4;
                for (int i = 0; i < EVENT_HANDLER_WORK_ELEMS; i++)
                {
                    BitConverter.TryWriteBytes(new Span<byte>(buffer, offset, 4), f.GetWorkValue(i));
                    offset += 4;
                }
            }
            // Integers are written in BitConverter's native byte order, so the data reads back
            // correctly only on a machine with the same endianness.
            return offset;
        }

        public int Deserialize(byte[] data)
        {
            Clear();
            int offset = 0;
            // Offsets match the Serialize layout: registered type at 0, flags at 2, skip-check at
            // 3, sub-ID at 5, priority at 7, sub-priority at 8, dependent ID at 12 and work from
            // 16. Byte 1, the current type, is not read; SetState derives it from the isolate
            // flag.
            int count = BitConverter.ToUInt16(data, offset);
            offset += 2;
            for (int n = 0; n < count; n++)
            {
                var registeredType = (EventFactorType)data[offset];
                byte flags = data[offset + 2];
                var skipCheck = (SkipCheckHandlerID)BitConverter.ToUInt16(data, offset + 3);
                ushort subId = BitConverter.ToUInt16(data, offset + 5);
                var priority = (EventPriority)data[offset + 7];
                uint subPriority = BitConverter.ToUInt32(data, offset + 8);
                uint dependId = BitConverter.ToUInt32(data, offset + 12);
                int workOffset = offset + 16;
                // The offset advances before the lookup, so a skipped factor still consumes its 48
                // bytes and the next one is read from the right place.
                offset += FactorDataSize;

                var (table, num) = LookupHandlerTable(registeredType, subId, dependId);
                // A registered type outside the switch below, or a lookup that finds no table,
                // drops that factor from the restored list.
                if (table == null) continue;
                var factor = new EventFactor(registeredType, subId, priority, subPriority, dependId, table, num);
                factor.SetState((flags & 1) != 0, (flags & 2) != 0, (flags & 4) != 0, skipCheck);
                for (int i = 0; i < EVENT_HANDLER_WORK_ELEMS; i++)
                {
                    factor.SetWorkValue(i, BitConverter.ToInt32(data, workOffset + 4 * i));
                }
                // Factors are appended instead of going through AddFactor because the serialized
                // order is already call order. The capacity limit is not applied here.
                _factors.Add(factor);
            }
            return offset;
        }

        /// <summary>登録種類とサブIDからハンドラテーブルを引く (各ハンドラの Add と同じ表)</summary>
        private static (EventHandlerTable[]? table, byte num) LookupHandlerTable(EventFactorType type, ushort subId, uint dependId)
        {
            switch (type)
            {
                case EventFactorType.Waza:
                {
                    var (table, num) = EventHandlerWaza.GetEventHandlerTable((WazaNo)subId);
                    return (table, (byte)num);
                }
                case EventFactorType.Tokusei:
                {
                    var (table, num) = EventHandlerTokusei.GetEventHandlerTable((TokuseiNo)subId);
                    return (table, (byte)(num & 0xFFFF));
                }
                case EventFactorType.Item:
                    return EventHandlerItem.GetEventHandlerTable(subId);
                case EventFactorType.Side:
                    return EventHandlerSide.GetEventHandlerTable((BtlSideEffect)subId);
                case EventFactorType.Field:
                    // Field tables also depend on the dependent ID, narrowed to a byte.
                    return EventHandlerField.GetEventHandlerTable((FieldEffectType)subId, (byte)dependId);
                case EventFactorType.Pos:
                    return EventHandlerPos.GetEventHandlerTable((BtlPosEffect)subId);
                default:
                    return (null, 0);
            }
        }
    }
}
