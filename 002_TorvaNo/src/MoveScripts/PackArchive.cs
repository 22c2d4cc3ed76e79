/*
 * Reads an archive file whose header holds a table of per-entry offsets, followed by an entry
 * table of 16-byte records, each giving an entry's start and end within a data region. The
 * constructor parses every record up front and keeps the file open. Entry bytes are then read on
 * demand, and each read seeks the one shared stream. Reads therefore all move the same stream
 * position, and the object must be disposed to release the file.
 */
using System;
using System.IO;

namespace MoveScripts;

public sealed class PackArchive : IDisposable
{
    private readonly BinaryReader reader;
    private readonly long dataOffset;
    private readonly ArchiveEntry[] entries;

    public int EntryCount() => entries.Length;

    public PackArchive(string path)
    {
        reader = new BinaryReader(File.OpenRead(path));
        Stream stream = reader.BaseStream;
        uint magic = reader.ReadUInt32();
        // The first four bytes, read little-endian, must equal a fixed value; anything else aborts
        // construction with InvalidDataException showing the value actually read.
        if (magic != 1195463235u) throw new InvalidDataException($"格式错误(0x{magic:X8})，需要 SPEC(0x53504543)");
        reader.ReadUInt32(); reader.ReadUInt16(); reader.ReadUInt16(); reader.ReadUInt32();
        uint dataStart = reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32();
        // The offset-table size field counts from this position, so the entry table's header is
        // found by adding that size here rather than by reading on.
        long offsetTableStart = stream.Position;
        reader.ReadUInt32(); uint offsetTableSize = reader.ReadUInt32();
        ushort count = reader.ReadUInt16(); reader.ReadUInt16();
        uint[] offsets = new uint[(int)count];
        for (int i = 0; i < count; i++) offsets[i] = reader.ReadUInt32();
        long entryTableHeader = offsetTableStart + offsetTableSize;
        stream.Position = entryTableHeader;
        reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32();
        long entryTableStart = stream.Position;
        entries = new ArchiveEntry[(int)count];
        for (int i = 0; i < count; i++)
        {
            // Each offset is relative to the point just past the entry table's three-word header,
            // so records can be reached in any order.
            stream.Position = entryTableStart + offsets[i];
            entries[i] = new ArchiveEntry { NameHash = reader.ReadUInt32(), DataStart = reader.ReadUInt32(), DataEnd = reader.ReadUInt32(), Checksum = reader.ReadUInt32() };
        }
        dataOffset = dataStart;
    }

    public int GetEntrySize(int index)
    {
        if (index < 0 || index >= entries.Length) return 0;
        ref ArchiveEntry entry = ref entries[index];
        return (int)(entry.DataEnd - entry.DataStart);
    }

    public byte[] ReadEntry(int index)
    {
        if (index < 0 || index >= entries.Length) return null;
        ref ArchiveEntry entry = ref entries[index];
        // Size is end minus start; a size of zero or less yields null rather than an empty array.
        int size = (int)(entry.DataEnd - entry.DataStart);
        if (size <= 0) return null;
        // The entry's start is relative to the data region, so the header's data start is added
        // before seeking.
        reader.BaseStream.Position = dataOffset + entry.DataStart;
        return reader.ReadBytes(size);
    }

    public byte[] ReadEntryPart(int index, int offset, int length)
    {
        if (index < 0 || index >= entries.Length) return null;
        ref ArchiveEntry entry = ref entries[index];
        int size = (int)(entry.DataEnd - entry.DataStart);
        // Length is clipped to stop at the entry's end: with size 100, offset 90 and length 20, 10
        // bytes are read, while an offset of 100 or more leaves length at or below zero and
        // returns null.
        if (offset + length > size) length = size - offset;
        if (length <= 0) return null;
        reader.BaseStream.Position = dataOffset + entry.DataStart + offset;
        return reader.ReadBytes(length);
    }

    public void Dispose() { reader?.Dispose(); }

    private struct ArchiveEntry { public uint NameHash, DataStart, DataEnd, Checksum; }
}
