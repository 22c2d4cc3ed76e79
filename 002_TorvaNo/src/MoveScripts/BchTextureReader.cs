/*
 * Reads a byte buffer that starts with a four-byte signature and turns the textures it describes
 * into decoded images. ParseTextures walks the header to find the main, string, command and data
 * sections, then collects each texture's header offset and name. It hands each texture to
 * ReadTexture, which scans that texture's 8-byte command pairs for size, format and pixel offset,
 * then decodes the pixels. An exception inside one texture drops only that texture, while one
 * during the header or name walk returns the still-empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MoveScripts;

public static class BchTextureReader
{
    public static List<TextureEntry> ParseTextures(byte[] data)
    {
        List<TextureEntry> result = new();
        // Null input or input under 68 bytes gives an empty list rather than an exception.
        if (data == null || data.Length < 68) { return result; }
        if (data[0] != 0x42 || data[1] != 0x43 || data[2] != 0x48 || data[3] != 0x00) { return result; }

        try
        {
            using MemoryStream stream = new(data);
            using BinaryReader reader = new(stream);
            reader.ReadUInt32(); reader.ReadByte();
            byte revision = reader.ReadByte(); reader.ReadUInt16();
            uint mainOffset = reader.ReadUInt32(); uint stringOffset = reader.ReadUInt32(); uint commandOffset = reader.ReadUInt32(); uint dataOffset = reader.ReadUInt32();
            // Revisions above 32 carry an extra word here and another after the five skipped
            // words; both are read past only.
            if (revision > 32) { reader.ReadUInt32(); }
            reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32();
            if (revision > 32) { reader.ReadUInt32(); }

            // The section offsets are absolute from the start of the buffer. The pointer-table and
            // name-table offsets read below are relative to mainOffset.
            stream.Position = mainOffset;

            reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32();
            reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32();
            uint texturePointerOffset = reader.ReadUInt32(); uint textureCount = reader.ReadUInt32(); uint textureNameOffset = reader.ReadUInt32();

            if (textureCount == 0) { return result; }

            // The count comes straight from the buffer, so a huge value fails on allocation or
            // reading and ends in the outer catch with an empty list.
            uint[] textureOffsets = new uint[textureCount];
            stream.Position = mainOffset + texturePointerOffset;
            for (int i = 0; i < textureCount; i++) { textureOffsets[i] = reader.ReadUInt32(); }

            string[] names = new string[textureCount];
            stream.Position = mainOffset + textureNameOffset;
            for (int i = 0; i < textureCount; i++)
            {
                uint nameOffset = reader.ReadUInt32();
                // Each name entry is an offset into the string section, so the table position is
                // saved and restored to read the next entry.
                long returnPosition = stream.Position;
                stream.Position = stringOffset + nameOffset;
                names[i] = ReadNullTerminatedString(reader);
                stream.Position = returnPosition;
            }

            for (int i = 0; i < textureCount; i++)
            {
                // A malformed texture throws here and is skipped; ReadTexture also returns null
                // for sizes or data it rejects.
                try
                {
                    TextureEntry entry = ReadTexture(reader, stream, mainOffset + textureOffsets[i], commandOffset, dataOffset, names[i]);
                    if (entry != null) { result.Add(entry); }
                }
                catch { }
            }
        }
        catch { }

        return result;
    }

    /// <summary>
    /// The texture header's first word locates its command list inside the command section, and its
    /// fourth word gives the list's length in words.
    /// </summary>
    private static TextureEntry ReadTexture(BinaryReader reader, MemoryStream stream, uint textureOffset, uint commandOffset, uint dataOffset, string name)
    {
        stream.Position = textureOffset;
        uint commandsOffset = reader.ReadUInt32(); reader.ReadUInt32(); reader.ReadUInt32(); uint commandWordCount = reader.ReadUInt32();
        stream.Position = commandOffset + commandsOffset;

        int width = 0, height = 0; uint textureDataOffset = 0;
        TextureDecoder.PixelFormat format = TextureDecoder.PixelFormat.Rgba8;
        int bytesRead = 0;
        // With commandWordCount 6 the scan covers 48 bytes; a count of 0 falls back to 256 bytes;
        // either is capped by the bytes left in the stream.
        int limit = (int)Math.Min(commandWordCount > 0 ? commandWordCount * 8 : 256, stream.Length - stream.Position);

        while (bytesRead < limit && stream.Position + 8 <= stream.Length)
        {
            uint parameter = reader.ReadUInt32(); uint header = reader.ReadUInt32(); bytesRead += 8;
            // The low 16 bits of each header select the field. The 0x92, 0x95 and 0x9E cases only
            // fill values still unset by 0x82, 0x85 and 0x8E. A size parameter of 0x00800040 gives
            // width 128 and height 64.
            switch (header & 0xFFFF)
            {
                case 0x82: height = (int)(parameter & 0xFFFF); width = (int)((parameter >> 16) & 0xFFFF); break;
                case 0x85: textureDataOffset = parameter; break;
                case 0x8E: format = (TextureDecoder.PixelFormat)(parameter & 0xF); break;
                case 0x92: if (width == 0) { height = (int)(parameter & 0xFFFF); width = (int)((parameter >> 16) & 0xFFFF); } break;
                case 0x95: if (textureDataOffset == 0) { textureDataOffset = parameter; } break;
                case 0x9E: if (width > 0 && format == TextureDecoder.PixelFormat.Rgba8) { format = (TextureDecoder.PixelFormat)(parameter & 0xF); } break;
            }
        }

        // Only sizes from 1 to 1024 on each side are accepted.
        if (width <= 0 || height <= 0 || width > 1024 || height > 1024) { return null; }

        // For 128x64 at 4 bits per pixel, size is 128*64*4/8 = 4096 bytes.
        int bitsPerPixel = GetBitsPerPixel(format); int size = width * height * bitsPerPixel / 8;
        if (size <= 0) { return null; }

        // First tries the low 24 bits of the data offset and falls back to the full 32-bit value
        // if that overruns. For 0x01000200 it reads at dataOffset+0x200. Null is returned if both
        // overrun.
        long position = dataOffset + (textureDataOffset & 0xFFFFFF);
        if (position + size > stream.Length)
        {
            position = dataOffset + textureDataOffset;
            if (position + size > stream.Length) { return null; }
        }

        stream.Position = position;
        // A null image from the decoder drops the texture.
        Godot.Image image = TextureDecoder.DecodeImage(reader.ReadBytes(size), width, height, format);
        if (image == null) { return null; }

        return new TextureEntry { Name = name, Width = width, Height = height, Format = format, Image = image };
    }

    /// <summary>
    /// Same size and signature test as ParseTextures, without parsing anything.
    /// </summary>
    public static bool IsValidBch(byte[] data)
    {
        if (data == null || data.Length < 68) { return false; }
        if (data[0] != 0x42 || data[1] != 0x43 || data[2] != 0x48 || data[3] != 0x00) { return false; }
        return true;
    }

    /// <summary>
    /// Formats not listed are treated as 32 bits per pixel, which sets how many bytes ReadTexture
    /// slices.
    /// </summary>
    private static int GetBitsPerPixel(TextureDecoder.PixelFormat format) => format switch
    {
        TextureDecoder.PixelFormat.Rgba8 => 32, TextureDecoder.PixelFormat.Rgb8 => 24, TextureDecoder.PixelFormat.Rgba5551 => 16, TextureDecoder.PixelFormat.Rgb565 => 16, TextureDecoder.PixelFormat.Rgba4 => 16, TextureDecoder.PixelFormat.La8 => 16, TextureDecoder.PixelFormat.HiLo8 => 16,
        TextureDecoder.PixelFormat.L8 => 8, TextureDecoder.PixelFormat.A8 => 8, TextureDecoder.PixelFormat.La4 => 8, TextureDecoder.PixelFormat.L4 => 4, TextureDecoder.PixelFormat.A4 => 4, TextureDecoder.PixelFormat.Etc1 => 4, TextureDecoder.PixelFormat.Etc1A4 => 8,
        _ => 32
    };

    /// <summary>
    /// Maps each byte to one char with no multibyte decoding, and stops at a zero byte or at the
    /// end of the stream.
    /// </summary>
    private static string ReadNullTerminatedString(BinaryReader reader)
    {
        List<char> chars = new();
        while (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            byte value = reader.ReadByte();
            if (value == 0) { break; }
            chars.Add((char)value);
        }
        return new string(chars.ToArray());
    }

    /// <summary>
    /// Plain holder filled by ReadTexture for each texture it decodes.
    /// </summary>
    public class TextureEntry
    {
        public string Name; public int Width; public int Height; public TextureDecoder.PixelFormat Format; public Godot.Image Image;
    }
}
