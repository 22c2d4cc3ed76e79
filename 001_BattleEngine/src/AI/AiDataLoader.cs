/*
 * Reads AI rule tables from FlatBuffers binaries into one AiDataBundle, taking them from the
 * running assembly's manifest resources or from a directory. Both loaders pass each file's bytes
 * to ClassifyAndLoad, which picks the table kind from the lowercased name prefix and calls a
 * parser. The parsers walk the buffer through FbReader, from the root table through the FuncSet
 * and FuncCall vectors down to the argument values. A file that fails to read or parse is logged
 * to debug output and skipped, so the bundle may come back partial or empty.
 */
using System;
using System.IO;
using System.Reflection;

namespace BattleEngine.AI;

/// <summary>
/// Loads AI data bundles from FlatBuffers .bin files.
/// In the app, these are either embedded in the dll/xcframework or read from disk.
/// </summary>
public static class AiDataLoader
{
    /// <summary>
    /// Loads all AI binary files embedded as resources in BattleEngineLibrary,
    /// then parses them into AiDataBundle structures.
    /// </summary>
    public static AiDataBundle LoadFromEmbeddedResources()
    {
        var bundle = new AiDataBundle();
        var assembly = Assembly.GetExecutingAssembly();

        foreach (string resourceName in assembly.GetManifestResourceNames())
        {
            // Lowercasing makes the .bin and ai_ checks, and the later prefix tests,
            // case-insensitive.
            string lower = resourceName.ToLower();
            if (!lower.EndsWith(".bin")) continue;

            // Determine which data type this is based on filename
            int aiIdx = lower.IndexOf("ai_", StringComparison.Ordinal);
            // Manifest names can carry namespace and folder parts before the file name, so
            // matching starts at the first ai_ anywhere in the name. For example,
            // Lib.Data.AI_Basic_01.bin becomes ai_basic_01.bin. The extension is kept, and
            // StartsWith ignores it.
            if (aiIdx < 0) continue;

            string baseName = lower.Substring(aiIdx);

            try
            {
                using var stream = assembly.GetManifestResourceStream(resourceName);
                // GetManifestResourceStream gives null when no resource has that name, and the
                // entry is then skipped.
                if (stream == null) continue;

                // The whole resource goes into one array because FbReader addresses absolute
                // offsets. ReadExactly throws if the stream ends early, and the catch below
                // handles that.
                byte[] buf = new byte[stream.Length];
                stream.ReadExactly(buf, 0, buf.Length);

                ClassifyAndLoad(bundle, baseName, buf);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[AI] Failed to load embedded {baseName}: {ex.Message}");
            }
        }

        return bundle;
    }

    /// <summary>
    /// Loads all AI binary files from a directory on disk.
    /// </summary>
    public static AiDataBundle LoadAllFromDirectory(string aiDataDir)
    {
        var bundle = new AiDataBundle();

        // A missing directory yields an empty bundle rather than an exception.
        if (!Directory.Exists(aiDataDir)) return bundle;

        foreach (string file in Directory.GetFiles(aiDataDir, "ai_*.bin"))
        {
            // The extension is stripped here and the name lowercased, so it suits the prefix tests
            // in ClassifyAndLoad.
            string name = Path.GetFileNameWithoutExtension(file).ToLower();
            try
            {
                byte[] buf = File.ReadAllBytes(file);
                ClassifyAndLoad(bundle, name, buf);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[AI] Failed to load {name}: {ex.Message}");
            }
        }

        return bundle;
    }

    // -------------------------------------------------------------------------
    // Classification
    // -------------------------------------------------------------------------

    private static void ClassifyAndLoad(AiDataBundle bundle, string name, byte[] bytes)
    {
        // The four waza kinds append to lists, so several files of one kind accumulate. Item and
        // pokechange are single slots, so when several files match, the last one processed
        // replaces the earlier ones.
        if (name.StartsWith("ai_basic"))
            bundle.BasicTables.Add(LoadWazaTable(bytes));
        else if (name.StartsWith("ai_double"))
            bundle.DoubleTables.Add(LoadWazaTable(bytes));
        else if (name.StartsWith("ai_expert"))
            bundle.ExpertTables.Add(LoadWazaTable(bytes));
        else if (name.StartsWith("ai_strong"))
            bundle.StrongTables.Add(LoadWazaTable(bytes));
        else if (name.StartsWith("ai_item"))
            bundle.ItemTable = LoadItemTable(bytes);
        else if (name.StartsWith("ai_pokechange"))
            bundle.PokechangeTable = LoadPokechangeTable(bytes);
    }

    // -------------------------------------------------------------------------
    // FlatBuffers manual parsing
    //   AiWazaTable { uint16 WazaSeqNo @4, FuncSetArray FuncSets @6 }
    //   AiItemTable { uint64 ItemId @4, FuncSetArray FuncSets @6 }
    //   AiPokechangeTableList { FuncSetArray FuncSets @4 }
    //   FuncSetArray { [FuncSet] Sets @4 }
    //   FuncSet { int16 ScoreTrue @4, int16 ScoreFalse @6, bool IsReturn @8, [FuncCall] FuncCalls @10 }
    //   FuncCall { bool AndOr @4, bool IsMatch @6, uint16 Type @8, [ArgTable] Args @10 }
    //   ArgTable: int16 Value at the start of each 26-byte element
    // -------------------------------------------------------------------------

    public static AiWazaTableList LoadWazaTable(byte[] data)
    {
        // A file holds one root table, so the returned list always has exactly one entry; files
        // are merged by the bundle's lists.
        var r = new FbReader(data);
        int root = r.ReadRootOffset();

        var table = new AiWazaTable();

        // An offset of 0 means the field is absent, and the new object's default stays.
        int fSeqNo = r.GetFieldOffset(root, vtableSlot: 4);
        if (fSeqNo != 0) table.WazaSeqNo = r.ReadUShort(fSeqNo);

        int fFuncSets = r.GetFieldOffset(root, vtableSlot: 6);
        if (fFuncSets != 0) table.FuncSets = ReadFuncSetArray(r, fFuncSets);

        var list = new AiWazaTableList();
        list.Entries.Add(table);
        return list;
    }

    public static AiItemTableList LoadItemTable(byte[] data)
    {
        var r = new FbReader(data);
        int root = r.ReadRootOffset();

        var table = new AiItemTable();

        int fItemId = r.GetFieldOffset(root, vtableSlot: 4);
        // The stored 64-bit id is cast to int, keeping its low 32 bits.
        if (fItemId != 0) table.ItemId = (int)r.ReadULong(fItemId);

        int fFuncSets = r.GetFieldOffset(root, vtableSlot: 6);
        if (fFuncSets != 0) table.FuncSets = ReadFuncSetArray(r, fFuncSets);

        var list = new AiItemTableList();
        list.Entries.Add(table);
        return list;
    }

    public static AiPokechangeTableList LoadPokechangeTable(byte[] data)
    {
        var r = new FbReader(data);
        int root = r.ReadRootOffset();

        var list = new AiPokechangeTableList();

        // This root has no id field, so its function sets sit in the first vtable slot, 4.
        int fFuncSets = r.GetFieldOffset(root, vtableSlot: 4);
        if (fFuncSets != 0) list.FuncSets = ReadFuncSetArray(r, fFuncSets);

        return list;
    }

    // ---- FuncSetArray ----

    private static FuncSetArray ReadFuncSetArray(FbReader reader, int vectorFieldOffset)
    {
        var result = new FuncSetArray();
        int vecStart = reader.ReadVectorStart(vectorFieldOffset);
        int vecLen = reader.ReadVectorLength(vectorFieldOffset);

        for (int i = 0; i < vecLen; i++)
        {
            // Each element is a 4-byte offset relative to its own position. With vecStart 100,
            // element 2 sits at 108; if it holds 20, ReadIndirect gives the FuncSet table at 128.
            int elemPos = vecStart + i * 4;
            int tableOffset = reader.ReadIndirect(elemPos);
            result.Sets.Add(ReadFuncSet(reader, tableOffset));
        }

        return result;
    }

    // ---- FuncSet ----

    private static FuncSet ReadFuncSet(FbReader reader, int tableOffset)
    {
        var set = new FuncSet();

        int fScoreTrue = reader.GetFieldOffset(tableOffset, 4);
        if (fScoreTrue != 0) set.ScoreTrue = reader.ReadShort(fScoreTrue);

        int fScoreFalse = reader.GetFieldOffset(tableOffset, 6);
        if (fScoreFalse != 0) set.ScoreFalse = reader.ReadShort(fScoreFalse);

        int fIsReturn = reader.GetFieldOffset(tableOffset, 8);
        // A stored bool is one byte, and any nonzero value counts as true.
        if (fIsReturn != 0) set.IsReturn = reader.ReadByte(fIsReturn) != 0;

        int fFuncCalls = reader.GetFieldOffset(tableOffset, 10);
        if (fFuncCalls != 0)
        {
            int vecStart = reader.ReadVectorStart(fFuncCalls);
            int vecLen = reader.ReadVectorLength(fFuncCalls);

            for (int i = 0; i < vecLen; i++)
            {
                int elemPos = vecStart + i * 4;
                int callTableOffset = reader.ReadIndirect(elemPos);
                set.FuncCalls.Add(ReadFuncCall(reader, callTableOffset));
            }
        }

        return set;
    }

    // ---- FuncCall ----

    private static FuncCall ReadFuncCall(FbReader reader, int tableOffset)
    {
        var fc = new FuncCall();

        int fAndOr = reader.GetFieldOffset(tableOffset, 4);
        // Nonzero maps to Or and zero to And. If the field is absent, AndOr keeps its default.
        if (fAndOr != 0) fc.AndOr = reader.ReadByte(fAndOr) != 0 ? FuncAndOr.Or : FuncAndOr.And;

        int fIsMatch = reader.GetFieldOffset(tableOffset, 6);
        if (fIsMatch != 0) fc.IsMatch = reader.ReadByte(fIsMatch) != 0;

        int fType = reader.GetFieldOffset(tableOffset, 8);
        // The uint16 is cut to its low byte before the enum conversion, so 0x0102 becomes 0x02.
        if (fType != 0) fc.Type = (FuncType)(byte)reader.ReadUShort(fType);

        int fArgs = reader.GetFieldOffset(tableOffset, 10);
        if (fArgs != 0)
        {
            int vecStart = reader.ReadVectorStart(fArgs);
            int vecLen = reader.ReadVectorLength(fArgs);

            for (int i = 0; i < vecLen; i++)
            {
                // Args elements are inline 26-byte structs, not offsets. Only the int16 at the
                // start of each one is read, with no indirection.
                int elemPos = vecStart + i * 26; // sizeof(ArgTable) = 26 bytes
                short val = reader.ReadShort(elemPos);
                fc.Args.Add(new ArgTable(val));
            }
        }

        return fc;
    }

    // ---- FlatBuffers minimal reader ----

    private class FbReader
    {
        private readonly byte[] _buf;

        public FbReader(byte[] buf) => _buf = buf;

        public int ReadRootOffset()
        {
            // The first 4 bytes of a buffer hold the root table's offset from the buffer start,
            // which is also its absolute position.
            int offset = ReadInt(0);
            return offset;
        }

        /// <summary>
        /// Returns the absolute buffer offset of the field at vtableSlot (byte offset within the vtable).
        /// Returns 0 if field is absent.
        /// </summary>
        public int GetFieldOffset(int tableOffset, int vtableSlot)
        {
            // A table begins with a signed distance back to its vtable. For example, a table at 40
            // holding 12 puts the vtable at 28. A vtable size of 8 covers only slots 4 and 6, so
            // slot 10 reports absent, while slot 4 holding 4 places the field at 44.
            int vtablePos = tableOffset - ReadInt(tableOffset);
            int vtableSize = ReadUShort(vtablePos);
            // Slots beyond the vtable's byte size are treated as absent fields.
            if (vtableSlot >= vtableSize) return 0;

            int fieldRelOffset = ReadUShort(vtablePos + vtableSlot);
            if (fieldRelOffset == 0) return 0;

            return tableOffset + fieldRelOffset;
        }

        public int ReadVectorStart(int fieldOffset)
        {
            // The field holds an offset relative to itself that points at the vector's 4-byte
            // element count.
            int ptr = fieldOffset + ReadInt(fieldOffset);
            return ptr + 4; // skip 4-byte length prefix
        }

        public int ReadVectorLength(int fieldOffset)
        {
            int ptr = fieldOffset + ReadInt(fieldOffset);
            return ReadInt(ptr);
        }

        /// <summary>Dereference a uoffset_t indirect pointer.</summary>
        public int ReadIndirect(int pos) => pos + ReadInt(pos);

        /// <summary>
        /// A position past the buffer end throws, and the two public loaders at the top catch that
        /// per file.
        /// </summary>
        public int ReadInt(int pos) => BitConverter.ToInt32(_buf, pos);
        public ushort ReadUShort(int pos) => BitConverter.ToUInt16(_buf, pos);
        public short ReadShort(int pos) => BitConverter.ToInt16(_buf, pos);
        public ulong ReadULong(int pos) => BitConverter.ToUInt64(_buf, pos);
        public byte ReadByte(int pos) => _buf[pos];
    }
}
