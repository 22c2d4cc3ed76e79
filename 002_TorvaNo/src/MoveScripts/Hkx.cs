/*
 * Decodes a binary action file from a byte array into a header and an array of action entries.
 * Parse checks a 16-byte header, then walks variable-length records until a terminator or the end
 * of data. Each record is a fixed header, whose width depends on the version, followed by a
 * payload whose length is looked up in EntrySizes by the record's type. ParseFile only reads the
 * file from disk and hands the bytes to Parse.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.IO;
using Localization;

namespace MoveScripts
{
    public record ActionEntry(int Target, int Source, int Duration, ushort Flags, ushort Option, ushort Kind, byte[] Payload)
    {
        /// <summary>
        /// Span is Duration minus Source, so for Source 3 and Duration 10 it is 7.
        /// </summary>
        public int Span => Duration - Source;
    }

    public class ActionFile
    {
        public Point3D Header { get; init; }

        public ActionEntry[] Entries { get; init; }

        public int EntryCount => Header.GetZ();
    }

    public static class ActionFileReader
    {
        public static ActionFile Parse(byte[] data)
        {
            // Sixteen bytes are needed for the magic and the three header ints, so shorter input
            // throws before any read.
            if (data.Length < 16)
                throw new InvalidDataException(StringDecryptor.GetString81());

            string magic = System.Text.Encoding.ASCII.GetString(data, 0, 4);
            if (magic != StringDecryptor.GetString82())
                throw new InvalidDataException(StringDecryptor.GetString83() + magic);

            int version = BitConverter.ToInt32(data, 4);
            int reserved1 = BitConverter.ToInt32(data, 8);
            int reserved2 = BitConverter.ToInt32(data, 12);

            var header = new Point3D(version, reserved1, reserved2);
            var commands = new List<ActionEntry>();

            int offset = 16;
            // Version 2 and later add a two-byte field, so a record header is 14 bytes instead of
            // 12 and the type moves from offset 10 to offset 12.
            int headerSize = version >= 2 ? 14 : 12;

            while (offset + 4 <= data.Length)
            {
                int index = BitConverter.ToInt32(data, offset);
                // An index of -1 ends the list, and running out of data without one also ends
                // parsing without an error.
                if (index == -1) break;

                // A header cut short by the end of data stops the loop, and that partial record is
                // dropped.
                if (offset + headerSize > data.Length) break;
                
                int entityId = BitConverter.ToInt32(data, offset + 4);
                ushort a1 = BitConverter.ToUInt16(data, offset + 8);
                ushort padding;
                ushort cmdType;
                
                if (version >= 2)
                {
                    padding = BitConverter.ToUInt16(data, offset + 10);
                    cmdType = BitConverter.ToUInt16(data, offset + 12);
                }
                else
                {
                    padding = 0;
                    cmdType = BitConverter.ToUInt16(data, offset + 10);
                }

                offset += headerSize;

                // An unknown type stops parsing rather than throwing, because its payload length
                // cannot be known, and the entries read so far are still returned.
                if (cmdType >= EntrySizes.Length)
                {
                    GD.PrintErr(StringDecryptor.GetString84() + cmdType + StringDecryptor.GetString85() + (offset - headerSize) + StringDecryptor.GetString86());
                    break;
                }

                int paramsLength = EntrySizes[cmdType];
                byte[] rawParams;
                // A payload that would run past the end is replaced by an empty array, yet offset
                // still advances by the full length, so the loop ends on its next check. For
                // example, with version 2 and type 1 at offset 16, the header ends at 30 and the
                // 20-byte payload ends at 50.
                if (paramsLength > 0 && offset + paramsLength <= data.Length)
                {
                    rawParams = new byte[paramsLength];
                    Array.Copy(data, offset, rawParams, 0, paramsLength);
                }
                else
                {
                    rawParams = Array.Empty<byte>();
                }
                offset += paramsLength;
                
                // The index is stored as both Target and Source, the second int as Duration, and
                // the optional field as Option, which is zero for version 1.
                commands.Add(new ActionEntry(index, index, entityId, a1, padding, cmdType, rawParams));
            }

            var result = new ActionFile
            {
                Header = header,
                Entries = commands.ToArray()
            };
            return result;
        }

        public static ActionFile ParseFile(string filePath)
        {
            return Parse(File.ReadAllBytes(filePath));
        }

        /// <summary>
        /// Payload byte counts indexed by record type, where a zero means the record carries no
        /// payload.
        /// </summary>
        public static readonly int[] EntrySizes = new int[]
        {
            0, 20, 16, 32, 4, 24, 20, 12, 16, 8, 4, 8, 8, 8, 8, 
            8, 36, 52, 4, 24, 0, 36, 36, 48, 8, 56, 12, 4, 16, 8, 16, 
            24, 20, 28, 4, 8, 8, 4, 4, 4, 12, 8, 0, 12, 0, 16, 12, 
            24, 28, 16, 36, 20, 12, 16, 16, 20, 48, 24, 12, 4, 0, 20, 0, 
            24, 4, 16, 12, 24, 28, 16, 36, 16, 16, 12, 4, 20, 48, 24, 4, 
            52, 12, 8, 8, 8, 8, 4, 16, 4, 0, 20, 8, 0, 0, 28, 8, 
            8, 8, 8, 4, 24, 24, 4, 16, 16, 24, 20, 20, 16, 12, 0, 8, 
            4, 8, 4, 8, 8, 0, 20, 16, 4, 8, 8, 0, 76, 16, 12, 24, 
            16, 16, 12, 24, 24, 24, 24, 24, 80, 80, 8, 8, 20, 0, 48, 4, 
            8, 8, 4, 4, 4, 0, 4, 0, 16, 16, 8, 8, 12, 8, 4, 12, 
            0, 16, 0, 4, 4, 8, 8, 28, 28, 24, 48, 4, 0, 28, 4, 20, 
            36, 20, 28, 44, 24, 24, 4, 52, 8, 8, 8, 0, 48, 0, 8, 32, 
            28, 8, 0, 4, 0, 0, 16, 4, 4, 16, 4, 12, 96, 0, 36, 40, 
            12, 12, 0, 4, 0, 0
        };
    }
}
