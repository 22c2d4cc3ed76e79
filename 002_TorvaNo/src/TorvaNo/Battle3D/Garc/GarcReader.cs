using System;
using System.IO;

namespace TorvaNo.Battle3D.Garc;

/// <summary>
/// Parses 3DS GARC container format.
/// GARC header → FATO/FATB (file allocation tables) → entry data.
/// </summary>
public sealed class GarcReader : IDisposable
{
    private readonly BinaryReader _reader;
    private readonly long _dataOffset;
    private readonly FatbEntry[] _entries;

    public int EntryCount => _entries.Length;

    public GarcReader(string path)
    {
        // The reader owns the file stream for its lifetime, and every read repositions it, so
        // calls must not overlap.
        _reader = new BinaryReader(File.OpenRead(path));
        var s = _reader.BaseStream;

        // Header
        uint magic = _reader.ReadUInt32();
        // Checked before any table is read; any other value throws InvalidDataException.
        if (magic != 0x47415243u) throw new InvalidDataException($"Not a GARC file (magic: 0x{magic:X8})");
        _reader.ReadUInt32(); // fileSize
        _reader.ReadUInt16(); // headerSize
        _reader.ReadUInt16(); // version
        _reader.ReadUInt32(); // pad
        // Absolute file offset of the data region; every entry's start offset is added to it.
        uint dataOffset = _reader.ReadUInt32();
        _reader.ReadUInt32(); // totalSize
        _reader.ReadUInt32(); // bigEndianness

        // FATO table
        long fatoStart = s.Position;
        _reader.ReadUInt32(); // FATO magic
        uint sectionSize = _reader.ReadUInt32();
        ushort entryCount = _reader.ReadUInt16();
        _reader.ReadUInt16(); // padding
        uint[] fatoOffsets = new uint[entryCount];
        for (int i = 0; i < entryCount; i++)
            fatoOffsets[i] = _reader.ReadUInt32();

        // FATB table (contains file offset/size entries)
        s.Position = fatoStart + sectionSize;
        _reader.ReadUInt32(); // FATB magic
        _reader.ReadUInt32(); // section size
        _reader.ReadUInt32(); // entry count (same as FATO)
        long fatbDataStart = s.Position;
        _entries = new FatbEntry[entryCount];
        for (int i = 0; i < entryCount; i++)
        {
            // FATO values are byte offsets relative to the first FATB record, not indices; each
            // record read is 16 bytes.
            s.Position = fatbDataStart + fatoOffsets[i];
            _entries[i] = new FatbEntry
            {
                Flags = _reader.ReadUInt32(),
                StartOffset = _reader.ReadUInt32(),
                EndOffset = _reader.ReadUInt32(),
                RealSize = _reader.ReadUInt32()
            };
        }

        _dataOffset = dataOffset;
    }

    /// <summary>Get the size of a GARC entry.</summary>
    public int GetEntrySize(int index)
    {
        if (index < 0 || index >= _entries.Length) return 0;
        ref var e = ref _entries[index];
        // Size is the span between start and end offsets, not RealSize.
        return (int)(e.EndOffset - e.StartOffset);
    }

    /// <summary>Extract raw data from a GARC entry by index.</summary>
    public byte[]? ExtractEntry(int index)
    {
        if (index < 0 || index >= _entries.Length) return null;
        ref var e = ref _entries[index];
        int size = (int)(e.EndOffset - e.StartOffset);
        if (size <= 0) return null;

        _reader.BaseStream.Position = _dataOffset + e.StartOffset;
        // BinaryReader.ReadBytes returns a shorter array if the file ends early.
        return _reader.ReadBytes(size);
    }

    /// <summary>Read a sub-range of a GARC entry without allocating the full entry.</summary>
    public byte[]? ReadEntryRange(int index, int offset, int length)
    {
        if (index < 0 || index >= _entries.Length) return null;
        ref var e = ref _entries[index];
        int entrySize = (int)(e.EndOffset - e.StartOffset);
        // Clamped to the entry's end: for a 100-byte entry, offset 90 and length 20 read 10 bytes.
        // Nothing left yields null.
        if (offset + length > entrySize) length = entrySize - offset;
        if (length <= 0) return null;
        
        _reader.BaseStream.Position = _dataOffset + e.StartOffset + offset;
        return _reader.ReadBytes(length);
    }

    private struct FatbEntry { public uint Flags, StartOffset, EndOffset, RealSize; }

    public void Dispose() => _reader?.Dispose();
}
