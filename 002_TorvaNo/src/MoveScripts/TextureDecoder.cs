/*
 * Converts raw pixel data in a set of packed formats into a Godot RGBA8 Image. DecodeImage
 * allocates a width×height×4 buffer, hands it to the decoder for the format, and wraps the filled
 * buffer; formats with no case, such as Reserved6, give null. The uncompressed decoders walk
 * source pixels in order and place each one through GetTiledPosition, which maps a linear index
 * into 8×8 tiles with bits interleaved inside each tile. The ETC decoder instead walks 4×4 blocks
 * grouped two by two. Every write goes through SetPixel, which drops coordinates past the image,
 * and short source data leaves the remaining pixels zeroed, that is transparent black.
 */
using System;
using Godot;

namespace MoveScripts;

public static class TextureDecoder
{
    public enum PixelFormat
    {
        Rgba8 = 0,
        Rgb8,
        Rgba5551,
        Rgb565,
        Rgba4444,
        LuminanceAlpha,
        Reserved6,
        Luminance8,
        Alpha8,
        Luminance4,
        Gray4,
        Alpha4,
        EtcRgb,
        EtcRgba
    }

    public static Image DecodeImage(byte[] data, int width, int height, PixelFormat fmt)
    {
        // Output size comes only from width and height; each decoder stops at whichever runs out
        // first, pixel count or source bytes, and untouched pixels keep their zero value.
        byte[] rgba = new byte[width * height * 4];
        switch (fmt)
        {
            case PixelFormat.Rgba8:
                DecodeRgba8(data, rgba, width, height);
                break;
            case PixelFormat.Rgb8:
                DecodeRgb8(data, rgba, width, height);
                break;
            case PixelFormat.Rgba5551:
                DecodeRgba5551(data, rgba, width, height);
                break;
            case PixelFormat.Rgb565:
                DecodeRgb565(data, rgba, width, height);
                break;
            case PixelFormat.Rgba4444:
                DecodeRgba4444(data, rgba, width, height);
                break;
            case PixelFormat.LuminanceAlpha:
                DecodeLuminanceAlpha8(data, rgba, width, height);
                break;
            case PixelFormat.Luminance8:
                DecodeLuminance8(data, rgba, width, height);
                break;
            case PixelFormat.Alpha8:
                DecodeAlpha8(data, rgba, width, height);
                break;
            case PixelFormat.Luminance4:
                DecodeLuminanceAlpha4(data, rgba, width, height);
                break;
            case PixelFormat.Gray4:
                DecodeLuminance4(data, rgba, width, height);
                break;
            case PixelFormat.Alpha4:
                DecodeAlpha4(data, rgba, width, height);
                break;
            case PixelFormat.EtcRgb:
                DecodeEtc(data, rgba, width, height, false);
                break;
            case PixelFormat.EtcRgba:
                DecodeEtc(data, rgba, width, height, true);
                break;
            default:
                return null;
        }
        // The buffer is wrapped as a single level with no mipmaps, matching its exact
        // width×height×4 size.
        return Image.CreateFromData(width, height, false, Image.Format.Rgba8, rgba);
    }

    /// <summary>
    /// Tiles are 8×8 pixels numbered row by row, width/8 per row; inside a tile the odd bits of the
    /// 6-bit index form x and the even bits form y. For example, index 75 at width 16 lies in tile
    /// 1, so tileX 1 and tileY 0; inTile is 11 (binary 001011), giving offsetX 3 and offsetY 1, so
    /// the pixel lands at (11, 1).
    /// </summary>
    private static (int x, int y) GetTiledPosition(int index, int width)
    {
        int tilesPerRow = width / 8;
        // Widths under 8 would make the modulo below divide by zero, so such images use one tile
        // per row, and SetPixel drops the columns past the width.
        if (tilesPerRow == 0) tilesPerRow = 1;
        int tileX = index / 64 % tilesPerRow;
        int tileY = index / 64 / tilesPerRow;
        int inTile = index % 64;
        int offsetX = 0;
        int offsetY = 0;
        for (int i = 0; i < 3; i++)
        {
            offsetX |= ((inTile >> (2 * i + 1)) & 1) << i;
            offsetY |= ((inTile >> (2 * i)) & 1) << i;
        }
        return (tileX * 8 + offsetX, tileY * 8 + offsetY);
    }

    private static void SetPixel(byte[] pixels, int width, int height, int x, int y, byte red, byte green, byte blue, byte alpha)
    {
        // Tiling never yields negative coordinates, so only the upper edges are checked; this
        // clips the parts of tiles that overhang a width or height that is not a multiple of 8.
        if (x >= width || y >= height) return;
        int offset = (y * width + x) * 4;
        pixels[offset] = red;
        pixels[offset + 1] = green;
        pixels[offset + 2] = blue;
        pixels[offset + 3] = alpha;
    }

    private static void DecodeRgba8(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        // The loop ends at the pixel count, or earlier when the next four-byte pixel would run
        // past the source.
        for (int i = 0; i < count && i * 4 + 3 < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            // Source pixels store alpha first, then blue, green and red, which is the reverse of
            // the output order.
            byte alpha = src[i * 4];
            byte blue = src[i * 4 + 1];
            byte green = src[i * 4 + 2];
            byte red = src[i * 4 + 3];
            SetPixel(dst, width, height, x, y, red, green, blue, alpha);
        }
    }

    private static void DecodeRgb8(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count && i * 3 + 2 < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            // Three bytes per pixel in blue, green, red order, and alpha is always fully opaque.
            byte blue = src[i * 3];
            byte green = src[i * 3 + 1];
            byte red = src[i * 3 + 2];
            SetPixel(dst, width, height, x, y, red, green, blue, 255);
        }
    }

    private static void DecodeRgba5551(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count && i * 2 + 1 < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            // The pixel is a little-endian 16-bit value whose top five bits are red, then green
            // and blue, with bit 0 as one-bit alpha; n*255/31 maps 0..31 onto 0..255, so 16
            // becomes 131.
            ushort value = (ushort)(src[i * 2] | (src[i * 2 + 1] << 8));
            byte red = (byte)(((value >> 11) & 0x1F) * 255 / 31);
            byte green = (byte)(((value >> 6) & 0x1F) * 255 / 31);
            byte blue = (byte)(((value >> 1) & 0x1F) * 255 / 31);
            byte alpha = (byte)((value & 1) * 255);
            SetPixel(dst, width, height, x, y, red, green, blue, alpha);
        }
    }

    private static void DecodeRgb565(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count && i * 2 + 1 < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            ushort value = (ushort)(src[i * 2] | (src[i * 2 + 1] << 8));
            byte red = (byte)(((value >> 11) & 0x1F) * 255 / 31);
            // Green has six bits here, so it scales by 255/63: for example, 32 becomes 129.
            byte green = (byte)(((value >> 5) & 0x3F) * 255 / 63);
            byte blue = (byte)((value & 0x1F) * 255 / 31);
            SetPixel(dst, width, height, x, y, red, green, blue, 255);
        }
    }

    private static void DecodeRgba4444(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count && i * 2 + 1 < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            ushort value = (ushort)(src[i * 2] | (src[i * 2 + 1] << 8));
            // Multiplying a nibble by 17 spreads 0..15 exactly onto 0..255, so 15 becomes 255 and
            // 8 becomes 136.
            byte red = (byte)(((value >> 12) & 0xF) * 17);
            byte green = (byte)(((value >> 8) & 0xF) * 17);
            byte blue = (byte)(((value >> 4) & 0xF) * 17);
            byte alpha = (byte)((value & 0xF) * 17);
            SetPixel(dst, width, height, x, y, red, green, blue, alpha);
        }
    }

    private static void DecodeLuminanceAlpha8(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count && i * 2 + 1 < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            // Two bytes per pixel: luminance first, copied to all three colour channels, then
            // alpha.
            byte luminance = src[i * 2];
            byte alpha = src[i * 2 + 1];
            SetPixel(dst, width, height, x, y, luminance, luminance, luminance, alpha);
        }
    }

    private static void DecodeLuminance8(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count && i < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            byte luminance = src[i];
            SetPixel(dst, width, height, x, y, luminance, luminance, luminance, 255);
        }
    }

    private static void DecodeAlpha8(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count && i < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            // The colour is fixed at white, and only alpha varies from the source byte.
            byte alpha = src[i];
            SetPixel(dst, width, height, x, y, 255, 255, 255, alpha);
        }
    }

    private static void DecodeLuminanceAlpha4(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        // One byte per pixel, with the high nibble as alpha and the low nibble as luminance, both
        // scaled by 17; DecodeImage routes the Luminance4 format value here.
        for (int i = 0; i < count && i < src.Length; i++)
        {
            (int x, int y) = GetTiledPosition(i, width);
            byte alpha = (byte)((src[i] >> 4) * 17);
            byte luminance = (byte)((src[i] & 0xF) * 17);
            SetPixel(dst, width, height, x, y, luminance, luminance, luminance, alpha);
        }
    }

    private static void DecodeLuminance4(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count; i++)
        {
            // Two pixels share each byte: even pixels take the low nibble and odd ones the high
            // nibble, so byte 0x3C gives 204 and then 51.
            int byteIndex = i / 2;
            // Decoding stops once the source runs out, and the remaining pixels stay zeroed.
            if (byteIndex >= src.Length) break;
            (int x, int y) = GetTiledPosition(i, width);
            byte luminance = ((i % 2 != 0) ? ((byte)((src[byteIndex] >> 4) * 17)) : ((byte)((src[byteIndex] & 0xF) * 17)));
            SetPixel(dst, width, height, x, y, luminance, luminance, luminance, 255);
        }
    }

    private static void DecodeAlpha4(byte[] src, byte[] dst, int width, int height)
    {
        int count = width * height;
        for (int i = 0; i < count; i++)
        {
            int byteIndex = i / 2;
            if (byteIndex >= src.Length) break;
            (int x, int y) = GetTiledPosition(i, width);
            // Uses the same nibble packing as DecodeLuminance4, but the value drives alpha over
            // white.
            byte alpha = ((i % 2 != 0) ? ((byte)((src[byteIndex] >> 4) * 17)) : ((byte)((src[byteIndex] & 0xF) * 17)));
            SetPixel(dst, width, height, x, y, 255, 255, 255, alpha);
        }
    }

    private static void DecodeEtc(byte[] src, byte[] dst, int width, int height, bool hasAlpha)
    {
        // Each 4×4 block is 8 bytes of colour, or, with alpha, 8 bytes of alpha followed by 8
        // bytes of colour.
        int blockSize = (hasAlpha ? 16 : 8);
        int blocksX = (width + 3) / 4;
        int blocksY = (height + 3) / 4;
        // Blocks are stored in two-by-two groups, taken group by group in row order; inside a
        // group the order is top-left, bottom-left, top-right, bottom-right.
        int tilesX = (blocksX + 1) / 2;
        int tilesY = (blocksY + 1) / 2;
        int blockIndex = 0;
        for (int tileY = 0; tileY < tilesY; tileY++)
        {
            for (int tileX = 0; tileX < tilesX; tileX++)
            {
                for (int sub = 0; sub < 4; sub++)
                {
                    int subX = (sub >> 1) & 1;
                    int subY = sub & 1;
                    int blockX = tileX * 2 + subX;
                    int blockY = tileY * 2 + subY;
                    // Blocks of a group that fall past the image still take a slot in the data, so
                    // the index advances without decoding them; at width 20 there are 5 blocks
                    // across in 3 groups, and the last group's right column is counted but
                    // skipped.
                    if (blockX >= blocksX || blockY >= blocksY)
                    {
                        blockIndex++;
                        continue;
                    }
                    int offset = blockIndex * blockSize;
                    // A truncated source ends all decoding at the first incomplete block, and
                    // later pixels stay zeroed.
                    if (offset + blockSize > src.Length) return;
                    ulong alphaBits = ulong.MaxValue;
                    int colorOffset = offset;
                    if (hasAlpha)
                    {
                        alphaBits = BitConverter.ToUInt64(src, offset);
                        colorOffset = offset + 8;
                    }
                    ulong colorBits = BitConverter.ToUInt64(src, colorOffset);
                    // Block coordinates are scaled by 4 to get the block's top-left pixel.
                    DecodeEtcBlock(colorBits, alphaBits, hasAlpha, dst, width, height, blockX * 4, blockY * 4);
                    blockIndex++;
                }
            }
        }
    }

    private static void DecodeEtcBlock(ulong color, ulong alpha, bool hasAlpha, byte[] dst, int width, int height, int startX, int startY)
    {
        // Bit 32 chooses how the block splits into its two halves: set means top and bottom, clear
        // means left and right.
        bool flipped = ((color >> 32) & 1) != 0;
        int red1;
        int green1;
        int blue1;
        int red2;
        int green2;
        int blue2;
        // Bit 33 selects differential mode, with a 5-bit base per channel for the first half and a
        // signed 3-bit delta for the second; otherwise each half has its own 4-bit colour.
        if (((color >> 33) & 1) != 0)
        {
            red1 = (int)((color >> 59) & 0x1F);
            green1 = (int)((color >> 51) & 0x1F);
            blue1 = (int)((color >> 43) & 0x1F);
            // A delta field of 6 sign-extends to -2, so a red base of 20 gives 18 in the second
            // half, which Expand5 turns into 148.
            int deltaRed = SignExtend3((int)((color >> 56) & 7));
            int deltaGreen = SignExtend3((int)((color >> 48) & 7));
            int deltaBlue = SignExtend3((int)((color >> 40) & 7));
            red2 = red1 + deltaRed;
            green2 = green1 + deltaGreen;
            blue2 = blue1 + deltaBlue;
            // Expansion happens after adding the deltas, so both halves are derived from 5-bit
            // values.
            red1 = Expand5(red1);
            green1 = Expand5(green1);
            blue1 = Expand5(blue1);
            red2 = Expand5(red2);
            green2 = Expand5(green2);
            blue2 = Expand5(blue2);
        }
        else
        {
            // Individual mode: each 4-bit channel is scaled by 17 to the full 0..255 range.
            red1 = (int)((color >> 60) & 0xF) * 17;
            green1 = (int)((color >> 52) & 0xF) * 17;
            blue1 = (int)((color >> 44) & 0xF) * 17;
            red2 = (int)((color >> 56) & 0xF) * 17;
            green2 = (int)((color >> 48) & 0xF) * 17;
            blue2 = (int)((color >> 40) & 0xF) * 17;
        }
        // These three-bit fields pick a row of EtcModifiers, one for each half of the block.
        int table1 = (int)((color >> 37) & 7);
        int table2 = (int)((color >> 34) & 7);
        for (int row = 0; row < 4; row++)
        {
            for (int col = 0; col < 4; col++)
            {
                int x = startX + col;
                int y = startY + row;
                if (x >= width || y >= height) continue;
                bool second = (flipped ? (row >= 2) : (col >= 2));
                int baseRed = (second ? red2 : red1);
                int baseGreen = (second ? green2 : green1);
                int baseBlue = (second ? blue2 : blue1);
                int table = (second ? table2 : table1);
                int pixelIndex = col * 4 + row;
                // The high selector bit for pixel p is bit 16+p and the low bit is bit p, so
                // pixels run column-major within the word's indexing: p = col*4+row here.
                int msb = (int)((color >> 16 + pixelIndex) & 1);
                int lsb = (int)((color >> pixelIndex) & 1);
                int selector = (msb << 1) | lsb;
                // Selectors 0 and 1 add the small and large modifier, 2 and 3 subtract them; for
                // table 7 that gives +47, +183, -47, -183.
                int modifier = selector switch
                {
                    0 => EtcModifiers[table][0],
                    1 => EtcModifiers[table][1],
                    2 => -EtcModifiers[table][0],
                    3 => -EtcModifiers[table][1],
                    _ => 0,
                };
                int delta = modifier;
                // The same modifier is added to all three channels, and each sum is clamped to
                // 0..255.
                byte red = (byte)Math.Clamp(baseRed + delta, 0, 255);
                byte green = (byte)Math.Clamp(baseGreen + delta, 0, 255);
                byte blue = (byte)Math.Clamp(baseBlue + delta, 0, 255);
                byte alphaValue = 255;
                if (hasAlpha)
                {
                    // Alpha uses four bits per pixel in column-major order, so pixel (row 1, col 2)
                    // reads bits 36..39; a nibble of 0xA becomes 170.
                    int alphaShift = (col * 4 + row) * 4;
                    alphaValue = (byte)(((alpha >> alphaShift) & 0xF) * 17);
                }
                SetPixel(dst, width, height, x, y, red, green, blue, alphaValue);
            }
        }
    }

    private static int SignExtend3(int value)
    {
        // Bit 2 acts as the sign, so values 0..3 stay the same and 4..7 become -4..-1.
        if ((value & 4) != 0) return value - 8;
        return value;
    }

    private static int Expand5(int value)
    {
        // The top bits of a 5-bit value are repeated in the low bits, so 0 maps to 0, 31 to 255,
        // and 20 to 165.
        return (value << 3) | (value >> 2);
    }

    /// <summary>
    /// Each row holds the small and large modifier magnitudes for one table index; the pixel
    /// selector picks which one is used and its sign.
    /// </summary>
    private static readonly int[][] EtcModifiers = new int[8][]
    {
        new int[2] { 2, 8 },
        new int[2] { 5, 17 },
        new int[2] { 9, 29 },
        new int[2] { 13, 42 },
        new int[2] { 18, 60 },
        new int[2] { 24, 80 },
        new int[2] { 33, 106 },
        new int[2] { 47, 183 }
    };
}
