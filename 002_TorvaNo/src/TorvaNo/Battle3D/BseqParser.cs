/*
 * Turns the bytes of a SESD-tagged sequence file into a header and an array of timed commands.
 * Parse checks a 16-byte file header, then walks fixed-layout command records. It uses
 * CommandParamSizes to know how many parameter bytes follow each command number. It stops at a -1
 * start frame, at the end of the data, or at an unknown command. ParseFile only reads a file and
 * hands its bytes to Parse, and ParamReader lets callers walk one command's parameter bytes in
 * order from a moving position.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TorvaNo.Battle3D;

/// <summary>
/// BSEQ bytecode battle sequence parser.
/// Parses the binary format SEQ files used by TorvaNo battle engine.
/// </summary>

public record BseqCommand(
    int Frame,
    int StartFrame,
    int EndFrame,
    ushort GroupNo,
    ushort GroupOpt,
    ushort CommandNo,
    byte[] Parameters
)
{
    /// <summary>
    /// Frames between start and end; for example, start 10 and end 25 gives 15. The result is
    /// negative if the end frame comes before the start frame.
    /// </summary>
    public int Duration => EndFrame - StartFrame;
}

/// <summary>
/// Result of Parse, which sets both properties; MaxFrame only works once Header is assigned.
/// </summary>
public class BseqSequence
{
    public BseqHeader Header { get; init; } = null!;
    public BseqCommand[] Commands { get; init; } = null!;
    /// <summary>
    /// Comes from the frame count stored at byte 12 of the file header.
    /// </summary>
    public int MaxFrame => Header.MaxFrameCount;
}

/// <summary>
/// Stateless: all parsing happens inside Parse over one byte array, and nothing is kept between
/// calls.
/// </summary>
public static class BseqParser
{
    // Command parameter byte counts, indexed by command number
    public static readonly int[] CommandParamSizes =
    {
        // Index  Size
         0,   // 0
        20,   // 1
        16,   // 2
        32,   // 3
         4,   // 4
        24,   // 5
        20,   // 6
        12,   // 7
        16,   // 8
         8,   // 9
         4,   // 10
         8,   // 11
         8,   // 12
         8,   // 13
         8,   // 14
         8,   // 15
        36,   // 16
        52,   // 17
         4,   // 18
        24,   // 19
         0,   // 20
        36,   // 21
        36,   // 22
        48,   // 23
         8,   // 24
        56,   // 25
        12,   // 26
         4,   // 27
        16,   // 28
         8,   // 29
        16,   // 30
        24,   // 31
        20,   // 32
        28,   // 33
         4,   // 34
         8,   // 35
         8,   // 36
         4,   // 37
         4,   // 38
         4,   // 39
        12,   // 40
         8,   // 41
         0,   // 42
        12,   // 43
         0,   // 44
        16,   // 45
        12,   // 46
        24,   // 47
        28,   // 48
        16,   // 49
        36,   // 50
        20,   // 51
        12,   // 52
        16,   // 53
        16,   // 54
        20,   // 55
        48,   // 56
        24,   // 57
        12,   // 58
         4,   // 59
         0,   // 60
        20,   // 61
         0,   // 62
        24,   // 63
         4,   // 64
        16,   // 65
        12,   // 66
        24,   // 67
        28,   // 68
        16,   // 69
        36,   // 70
        16,   // 71
        16,   // 72
        12,   // 73
         4,   // 74
        20,   // 75
        48,   // 76
        24,   // 77
         4,   // 78
        52,   // 79
        12,   // 80
         8,   // 81
         8,   // 82
         8,   // 83
         8,   // 84
         4,   // 85
        16,   // 86
         4,   // 87
         0,   // 88
        20,   // 89
         8,   // 90
         0,   // 91
         0,   // 92
        28,   // 93
         8,   // 94
         8,   // 95
         8,   // 96
         8,   // 97
         4,   // 98
        24,   // 99
        24,   // 100
         4,   // 101
        16,   // 102
        16,   // 103
        24,   // 104
        20,   // 105
        20,   // 106
        16,   // 107
        12,   // 108
         0,   // 109
         8,   // 110
         4,   // 111
         8,   // 112
         4,   // 113
         8,   // 114
         8,   // 115
         0,   // 116
        20,   // 117
        16,   // 118
         4,   // 119
         8,   // 120
         8,   // 121
         0,   // 122
        76,   // 123
        16,   // 124
        12,   // 125
        24,   // 126
        16,   // 127
        16,   // 128
        12,   // 129
        24,   // 130
        24,   // 131
        24,   // 132
        24,   // 133
        24,   // 134
        80,   // 135
        80,   // 136
         8,   // 137
         8,   // 138
        20,   // 139
         0,   // 140
        48,   // 141
         4,   // 142
         8,   // 143
         8,   // 144
         4,   // 145
         4,   // 146
         4,   // 147
         0,   // 148
         4,   // 149
         0,   // 150
        16,   // 151
        16,   // 152
         8,   // 153
         8,   // 154
        12,   // 155
         8,   // 156
         4,   // 157
        12,   // 158
         0,   // 159
        16,   // 160
         0,   // 161
         4,   // 162
         4,   // 163
         8,   // 164
         8,   // 165
        28,   // 166
        28,   // 167
        24,   // 168
        48,   // 169
        4,    // 170
         0,   // 171
        28,   // 172
         4,   // 173
        20,   // 174
        36,   // 175
        20,   // 176
        28,   // 177
        44,   // 178
        24,   // 179
        24,   // 180
         4,   // 181
        52,   // 182
         8,   // 183
         8,   // 184
         8,   // 185
         0,   // 186
        48,   // 187
         0,   // 188
         8,   // 189
        32,   // 190
        28,   // 191
         8,   // 192
         0,   // 193
         4,   // 194
         0,   // 195
         0,   // 196
        16,   // 197
         4,   // 198
         4,   // 199
        16,   // 200
         4,   // 201
        12,   // 202
        96,   // 203
         0,   // 204
        36,   // 205
        40,   // 206
        12,   // 207
        12,   // 208
         0,   // 209
         4,   // 210
         0,   // 211
         0,   // 212
    };

    /// <summary>
    /// Layout: a 4-byte magic, then version1, version2 and the frame count as 32-bit ints at
    /// offsets 4, 8 and 12; command records start at offset 16.
    /// </summary>
    public static BseqSequence Parse(byte[] data)
    {
        // Sixteen bytes is the smallest size that holds the whole file header; without this check
        // the header reads below would throw.
        if (data.Length < 16)
            throw new InvalidDataException("BSEQ file too small");

        string magic = System.Text.Encoding.ASCII.GetString(data, 0, 4);
        if (magic != "SESD")
            throw new InvalidDataException($"Invalid BSEQ magic: {magic}");

        // Only version1 changes how records are parsed, by choosing the record header size;
        // version2 is only stored.
        int version1 = BitConverter.ToInt32(data, 4);
        int version2 = BitConverter.ToInt32(data, 8);
        int frameCount = BitConverter.ToInt32(data, 12);

        var header = new BseqHeader(version1, version2, frameCount);

        var commands = new List<BseqCommand>();
        int offset = 16;

        // v2+ has a 2-byte opt field after groupNo
        int headerSize = version1 >= 2 ? 14 : 12;

        // Each pass needs at least 4 bytes for the start frame. For example, with version1 of 2, a
        // record at offset 16 holds start at 16, end at 20, group at 24, opt at 26 and command at
        // 28, and its parameters begin at 30.
        while (offset + 4 <= data.Length)
        {
            int startFrame = BitConverter.ToInt32(data, offset);
            // A start frame of -1 marks the end of the command list, so any bytes after it are
            // ignored.
            if (startFrame == -1)
                break;

            // A truncated record header ends the parse without an error, and commands already read
            // are kept.
            if (offset + headerSize > data.Length)
                break;

            int endFrame = BitConverter.ToInt32(data, offset + 4);
            ushort groupNo = BitConverter.ToUInt16(data, offset + 8);

            ushort groupOpt;
            ushort commandNo;
            if (version1 >= 2)
            {
                groupOpt = BitConverter.ToUInt16(data, offset + 10);
                commandNo = BitConverter.ToUInt16(data, offset + 12);
            }
            else
            {
                groupOpt = 0;
                commandNo = BitConverter.ToUInt16(data, offset + 10);
            }
            // Moves past the record header, so offset now points at the parameter bytes.
            offset += headerSize;

            // The table holds entries 0 to 212, so command number 213 or above would index outside
            // it. The size of this record can't be known, so parsing stops and returns the
            // commands read so far.
            if (commandNo >= CommandParamSizes.Length)
            {
                Godot.GD.PrintErr($"[BSEQ] Invalid command {commandNo} at offset {offset - headerSize}, aborting parse");
                break;
            }

            // For example, command 3 takes 32 bytes, while commands listed with 0 carry no
            // parameters.
            int paramSize = CommandParamSizes[commandNo];

            byte[] parameters;
            // When the parameters run past the end of the data, the command is kept with an empty
            // array. Offset still advances, which makes the loop condition fail and ends the
            // parse.
            if (paramSize > 0 && offset + paramSize <= data.Length)
            {
                parameters = new byte[paramSize];
                Array.Copy(data, offset, parameters, 0, paramSize);
            }
            else
            {
                parameters = Array.Empty<byte>();
            }
            offset += paramSize;

            // Frame and StartFrame both receive the start frame.
            commands.Add(new BseqCommand(
                startFrame, startFrame, endFrame,
                groupNo, groupOpt, commandNo, parameters));
        }

        // A file with only the header, or whose first record starts with -1, yields an empty
        // Commands array.
        return new BseqSequence
        {
            Header = header,
            Commands = commands.ToArray()
        };
    }

    /// <summary>
    /// Reads the whole file into memory; file errors from ReadAllBytes and format errors from Parse
    /// both reach the caller.
    /// </summary>
    public static BseqSequence ParseFile(string path)
    {
        byte[] data = File.ReadAllBytes(path);
        return Parse(data);
    }
}

/// <summary>
/// Helper class to extract typed parameters from command byte arrays.
/// </summary>
public class ParamReader
{
    private readonly byte[] _data;
    private int _pos;

    /// <summary>
    /// Reads start at byte 0 of the given array.
    /// </summary>
    public ParamReader(byte[] data)
    {
        _data = data;
        _pos = 0;
    }

    public int ReadInt32()
    {
        // A read that would pass the end returns 0 and leaves the position unchanged, so a short
        // parameter array gives zeros instead of an exception.
        if (_pos + 4 > _data.Length) return 0;
        int v = BitConverter.ToInt32(_data, _pos);
        _pos += 4;
        return v;
    }

    public float ReadFloat()
    {
        if (_pos + 4 > _data.Length) return 0;
        float v = BitConverter.ToSingle(_data, _pos);
        _pos += 4;
        return v;
    }

    public ushort ReadUInt16()
    {
        if (_pos + 2 > _data.Length) return 0;
        ushort v = BitConverter.ToUInt16(_data, _pos);
        _pos += 2;
        return v;
    }

    /// <summary>
    /// Reads three floats in x, y, z order, 12 bytes in all; any component past the end reads as 0.
    /// </summary>
    public Godot.Vector3 ReadVec3()
    {
        float x = ReadFloat();
        float y = ReadFloat();
        float z = ReadFloat();
        return new Godot.Vector3(x, y, z);
    }

    /// <summary>
    /// False once the position reaches or passes the end, including after Skip moves beyond it.
    /// </summary>
    public bool HasData => _pos < _data.Length;

    /// <summary>
    /// Has no bounds check; skipping past the end just makes later reads return 0.
    /// </summary>
    public void Skip(int bytes) => _pos += bytes;
}
