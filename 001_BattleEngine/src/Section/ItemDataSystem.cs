/*
 * Serves item parameters from one in-memory item archive. Initialize loads the bytes and reads the
 * header into an id-to-record table; each query then locates a fixed 48-byte record through
 * GetRecord and reads a field at a set offset. All state is static and shared, so Initialize must
 * run before any query. Until then, and for any id with no record, GetParam yields 0 and the Is
 * queries yield false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Buffers.Binary;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// Item data system.
/// Accesses item_data.arc, read from a file or passed in as a byte array.
/// </summary>
public static class ItemDataSystem
{
    // Record layout offsets
    private const int OFS_PRICE = 0x00;
    /// <summary>
    /// Offsets are relative to the start of one record; the multi-byte prices at 0x00, 0x04 and
    /// 0x08 are read as 4-byte integers.
    /// </summary>
    private const int OFS_WAT_PRICE = 0x04;
    private const int OFS_BP_PRICE = 0x08;
    private const int OFS_EQP = 0x0C;
    private const int OFS_ATC = 0x0D;
    private const int OFS_TUIBAMU_EFF = 0x0E;
    private const int OFS_SIZEN_ATC = 0x0F;
    /// <summary>
    /// Two bytes holding several packed flags; GetParam masks and shifts them apart.
    /// </summary>
    private const int OFS_BITFIELD1 = 0x10;
    private const int OFS_NAGE_ATC = 0x12;
    private const int OFS_FIELD_FUNC = 0x13;
    private const int OFS_BATTLE_FUNC = 0x14;
    private const int OFS_WORK_TYPE = 0x15;
    private const int OFS_TYPE = 0x16;
    private const int OFS_SPEND_BITS = 0x17; // SpendItem:4 | SpendItemUse:4
    private const int OFS_SORT = 0x18;
    private const int OFS_ICONID = 0x1A;
    private const int OFS_GROUP = 0x1C;
    private const int OFS_GROUP_ID = 0x1D;
    private const int OFS_WORK = 0x1E; // WORK[14]
    private const int RECORD_SIZE = 0x30; // 48 bytes

    // Range of parameter ids that read the WORK bytes
    private const int WORK_PARAM_BEGIN = 26;
    private const int WORK_PARAM_END = 44;

    // ItemType constants
    private const byte ITEMTYPE_BALL = 5;
    private const byte ITEMTYPE_NUTS = 8;

    // ------------------------------------------------------------------
    // Configuration
    // ------------------------------------------------------------------

    private static byte[]? _itemData;
    /// <summary>
    /// Indexed by item id; each entry is a record number, not a byte offset.
    /// </summary>
    private static ushort[]? _idTable;
    private static int _recordOffset;
    private static int _recordCount;

    public static void Initialize(string itemDatPath)
    {
        _itemData = File.ReadAllBytes(itemDatPath);
        ParseHeader();
    }

    public static void Initialize(byte[] data)
    {
        _itemData = data;
        ParseHeader();
    }

    /// <summary>
    /// Header layout as read here: the id-table entry count at byte 2, the record count at byte 4,
    /// the record area's start at byte 64, and 2-byte id-table entries from byte 68 onward. A
    /// buffer shorter than 64 bytes skips parsing entirely.
    /// </summary>
    private static void ParseHeader()
    {
        if (_itemData == null || _itemData.Length < 64) return;

        ushort idTableCount = BitConverter.ToUInt16(_itemData, 2);
        _recordCount = BitConverter.ToUInt16(_itemData, 4);

        // Header starts at 64
        _recordOffset = (int)BitConverter.ToUInt32(_itemData, 64);

        _idTable = new ushort[idTableCount];
        for (int i = 0; i < idTableCount; i++)
        {
            _idTable[i] = BitConverter.ToUInt16(_itemData, 68 + i * 2);
        }
    }

    /// <summary>
    /// Turns an item id into its record slice. Item id 0, an id past the table, a record number at
    /// or above _recordCount, or a record running past the data all return Empty.
    /// </summary>
    private static ReadOnlySpan<byte> GetRecord(ushort itemID)
    {
        if (_itemData == null || _idTable == null || itemID == 0) return ReadOnlySpan<byte>.Empty;
        if (itemID >= _idTable.Length) return ReadOnlySpan<byte>.Empty;

        int recordIdx = _idTable[itemID];
        if (recordIdx >= _recordCount) return ReadOnlySpan<byte>.Empty;

        // For example, with a record area at 0x100 and record number 3, the record starts at 0x100
        // + 3 × 48 = 0x190.
        int offset = _recordOffset + recordIdx * RECORD_SIZE;
        if (offset + RECORD_SIZE > _itemData.Length) return ReadOnlySpan<byte>.Empty;

        return _itemData.AsSpan(offset, RECORD_SIZE);
    }

    // ------------------------------------------------------------------
    // Accessor
    // ------------------------------------------------------------------

    public static int GetParam(ushort itemID, ItemParamId paramId)
    {
        var record = GetRecord(itemID);
        if (record.IsEmpty) return 0;

        return paramId switch
        {
            ItemParamId.Price => BitConverter.ToInt32(record.Slice(OFS_PRICE, 4)),
            ItemParamId.WatPrice => BitConverter.ToInt32(record.Slice(OFS_WAT_PRICE, 4)),
            ItemParamId.BpPrice => BitConverter.ToInt32(record.Slice(OFS_BP_PRICE, 4)),
            ItemParamId.Equip => record[OFS_EQP],
            ItemParamId.Attack => record[OFS_ATC],
            ItemParamId.TuibamuEff => record[OFS_TUIBAMU_EFF],
            ItemParamId.SizenAtc => record[OFS_SIZEN_ATC],
            // Bitfield: sizenType is bits 0-4 of the byte at OFS_BITFIELD1
            ItemParamId.SizenType => BitConverter.ToUInt16(record.Slice(OFS_BITFIELD1, 2)) & 0x1F,
            ItemParamId.Imp => (BitConverter.ToUInt16(record.Slice(OFS_BITFIELD1, 2)) >> 5) & 1,
            ItemParamId.Cnv => (BitConverter.ToUInt16(record.Slice(OFS_BITFIELD1, 2)) >> 6) & 1,
            ItemParamId.SetToPoke => (BitConverter.ToUInt16(record.Slice(OFS_BITFIELD1, 2)) >> 7) & 1,
            ItemParamId.FPocket => (BitConverter.ToUInt16(record.Slice(OFS_BITFIELD1, 2)) >> 8) & 0x0F,
            ItemParamId.BSelectable => (BitConverter.ToUInt16(record.Slice(OFS_BITFIELD1, 2)) >> 13) & 1,
            ItemParamId.NageEff => record[OFS_NAGE_ATC],
            ItemParamId.FFunc => record[OFS_FIELD_FUNC],
            ItemParamId.BFunc => record[OFS_BATTLE_FUNC],
            ItemParamId.WorkType => record[OFS_WORK_TYPE],
            ItemParamId.ItemType => record[OFS_TYPE],
            ItemParamId.Spend => record[OFS_SPEND_BITS] & 0x0F,
            ItemParamId.UseSpend => (record[OFS_SPEND_BITS] >> 4) & 0x0F,
            ItemParamId.Sort => record[OFS_SORT],
            ItemParamId.Group => record[OFS_GROUP],
            ItemParamId.GroupId => record[OFS_GROUP_ID],
            _ when (byte)paramId >= WORK_PARAM_BEGIN && (byte)paramId < WORK_PARAM_END =>
                record[OFS_WORK + ((byte)paramId - WORK_PARAM_BEGIN)],
            _ => 0
        };
    }

    // ------------------------------------------------------------------
    // Queries
    // ------------------------------------------------------------------

    public static bool IsNuts(ushort itemID)
    {
        var record = GetRecord(itemID);
        if (record.IsEmpty) return false;
        return record[OFS_TYPE] == ITEMTYPE_NUTS;
    }

    /// <summary>
    /// Goes through GetParam, so an unknown item reads as not spendable.
    /// </summary>
    public static bool IsSpendItem(ushort itemID)
    {
        return GetParam(itemID, ItemParamId.Spend) != 0;
    }

    public static bool IsBall(ushort itemID)
    {
        var record = GetRecord(itemID);
        if (record.IsEmpty) return false;
        return record[OFS_TYPE] == ITEMTYPE_BALL;
    }
}
