/*
 * Converts raw PICA200 texture bytes into a Godot Rgba8 Image, handling every TexFormat value
 * except HiLo8. Decode allocates a zeroed 4-bytes-per-pixel buffer, passes it to a per-format
 * routine, then wraps it with Image.CreateFromData. The uncompressed routines walk the source one
 * texel at a time and use TiledToLinear to place each one, because the texels are stored in 8x8
 * Morton-ordered tiles. ETC1 and ETC1A4 instead walk 4x4 blocks arranged in 2x2 groups. Each
 * routine stops when the source runs out, leaving the unwritten pixels transparent black, and
 * SetPixel drops coordinates that fall outside the image.
 */
using System;
using System.Runtime.InteropServices;
using Godot;

namespace TorvaNo.Battle3D.Garc;

/// <summary>
/// Decodes 3DS texture formats into Godot Image.
/// Handles RGBA8, RGB8, ETC1, ETC1A4, and other PICA200 formats.
/// </summary>
public static class Tex3dsDecoder
{
    public enum TexFormat { RGBA8, RGB8, RGBA5551, RGB565, RGBA4, LA8, HiLo8, L8, A8, LA4, L4, A4, ETC1, ETC1A4 }

    /// <summary>Decode raw texture data to a Godot Image (direct from data, no BCH container).</summary>
    public static Image? Decode(byte[] data, int width, int height, TexFormat format)
    {
        // Sized for the output, at w*h*4 bytes, whatever the source format's bits per pixel.
        var pixels = new byte[width * height * 4];

        switch (format)
        {
            case TexFormat.RGBA8:
                DecodeRGBA8(data, pixels, width, height);
                break;
            case TexFormat.RGB8:
                DecodeRGB8(data, pixels, width, height);
                break;
            case TexFormat.RGBA5551:
                DecodeRGBA5551(data, pixels, width, height);
                break;
            case TexFormat.RGB565:
                DecodeRGB565(data, pixels, width, height);
                break;
            case TexFormat.RGBA4:
                DecodeRGBA4(data, pixels, width, height);
                break;
            case TexFormat.LA8:
                DecodeLA8(data, pixels, width, height);
                break;
            case TexFormat.L8:
                DecodeL8(data, pixels, width, height);
                break;
            case TexFormat.A8:
                DecodeA8(data, pixels, width, height);
                break;
            case TexFormat.LA4:
                DecodeLA4(data, pixels, width, height);
                break;
            case TexFormat.L4:
                DecodeL4(data, pixels, width, height);
                break;
            case TexFormat.A4:
                DecodeA4(data, pixels, width, height);
                break;
            case TexFormat.ETC1:
                DecodeETC1(data, pixels, width, height, false);
                break;
            case TexFormat.ETC1A4:
                DecodeETC1(data, pixels, width, height, true);
                break;
            // HiLo8 has no case here, so it returns null without building an Image, as does any
            // out-of-range value.
            default:
                return null;
        }

        return Image.CreateFromData(width, height, false, Image.Format.Rgba8, pixels);
    }

    // ─── Morton interleave for tiled texture access ──────────────────

    private static int MortonInterleave(int x, int y)
    {
        // Puts bit i of x at bit 2i+1 and bit i of y at bit 2i for the low three bits, giving
        // 0..63 within a tile; for example, x=3 and y=2 give 2+8+4 = 14.
        int result = 0;
        for (int i = 0; i < 3; i++) // 8x8 Morton
        {
            result |= ((x >> i) & 1) << (2 * i + 1);
            result |= ((y >> i) & 1) << (2 * i + 0);
        }
        return result;
    }

    private static (int x, int y) TiledToLinear(int tileIndex, int width)
    {
        // Tiles of 64 texels run left to right, then top to bottom. A width under 8 would give
        // zero tiles per row, so one is used instead.
        int tilesPerRow = width / 8;
        if (tilesPerRow == 0) tilesPerRow = 1;
        int tileX = (tileIndex / 64) % tilesPerRow;
        int tileY = (tileIndex / 64) / tilesPerRow;
        int pixelInBlock = tileIndex % 64;

        // De-interleave Morton
        int px = 0, py = 0;
        // Reverses the interleave: the odd bits form x and the even bits form y. For example,
        // width 16 and index 70 give tile 1 (tileX 1, tileY 0) and 70 % 64 = 6 (binary 110), so px
        // is 1, py is 2, and the texel lands at (9, 2).
        for (int i = 0; i < 3; i++)
        {
            px |= ((pixelInBlock >> (2 * i + 1)) & 1) << i;
            py |= ((pixelInBlock >> (2 * i)) & 1) << i;
        }

        return (tileX * 8 + px, tileY * 8 + py);
    }

    private static void SetPixel(byte[] pixels, int width, int height, int x, int y,
                                  byte r, byte g, byte b, byte a)
    {
        // Only upper bounds are checked, so tiles overhanging a width or height that is not a
        // multiple of 8 write nothing past the edge.
        if (x >= width || y >= height) return;
        int idx = (y * width + x) * 4;
        pixels[idx + 0] = r;
        pixels[idx + 1] = g;
        pixels[idx + 2] = b;
        pixels[idx + 3] = a;
    }

    // ─── Format decoders ─────────────────────────────────────────────

    private static void DecodeRGBA8(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            // A short source ends the loop early, and texels already written are kept.
            if (i * 4 + 3 >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            byte r = data[i * 4 + 0], g = data[i * 4 + 1], b = data[i * 4 + 2], a = data[i * 4 + 3];
            // Bytes are stored reversed: output red comes from the fourth byte and alpha from the
            // first.
            SetPixel(pixels, w, h, x, y, a, b, g, r); // reverse byte order
        }
    }

    private static void DecodeRGB8(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            if (i * 3 + 2 >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            byte r = data[i * 3 + 0], g = data[i * 3 + 1], b = data[i * 3 + 2];
            // Output red comes from the third byte and blue from the first.
            SetPixel(pixels, w, h, x, y, b, g, r, 255);
        }
    }

    private static void DecodeRGBA5551(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            if (i * 2 + 1 >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            // Each texel is a little-endian 16-bit value, with red in the top five bits and alpha
            // in bit 0.
            ushort v = (ushort)(data[i * 2] | (data[i * 2 + 1] << 8));
            // Integer division means 31 maps to 255 and 16 maps to 131.
            byte r = (byte)(((v >> 11) & 0x1F) * 255 / 31);
            byte g = (byte)(((v >> 6) & 0x1F) * 255 / 31);
            byte b = (byte)(((v >> 1) & 0x1F) * 255 / 31);
            byte a = (byte)((v & 0x1) * 255);
            SetPixel(pixels, w, h, x, y, r, g, b, a);
        }
    }

    private static void DecodeRGB565(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            if (i * 2 + 1 >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            ushort v = (ushort)(data[i * 2] | (data[i * 2 + 1] << 8));
            byte r = (byte)(((v >> 11) & 0x1F) * 255 / 31);
            // Green has six bits and is scaled over 63, so 63 maps to 255.
            byte g = (byte)(((v >> 5) & 0x3F) * 255 / 63);
            byte b = (byte)((v & 0x1F) * 255 / 31);
            SetPixel(pixels, w, h, x, y, r, g, b, 255);
        }
    }

    private static void DecodeRGBA4(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            if (i * 2 + 1 >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            ushort v = (ushort)(data[i * 2] | (data[i * 2 + 1] << 8));
            // Multiplying a nibble by 17 spreads 0..15 exactly over 0..255, since 15*17 = 255.
            byte r = (byte)(((v >> 12) & 0xF) * 17);
            byte g = (byte)(((v >> 8) & 0xF) * 17);
            byte b = (byte)(((v >> 4) & 0xF) * 17);
            byte a = (byte)((v & 0xF) * 17);
            SetPixel(pixels, w, h, x, y, r, g, b, a);
        }
    }

    private static void DecodeLA8(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            if (i * 2 + 1 >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            // The first byte of each pair is luminance and the second is alpha.
            byte l = data[i * 2], a = data[i * 2 + 1];
            SetPixel(pixels, w, h, x, y, l, l, l, a);
        }
    }

    private static void DecodeL8(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            if (i >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            byte l = data[i];
            SetPixel(pixels, w, h, x, y, l, l, l, 255);
        }
    }

    private static void DecodeA8(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            if (i >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            byte a = data[i];
            // Color is fixed at white, so only alpha carries data.
            SetPixel(pixels, w, h, x, y, 255, 255, 255, a);
        }
    }

    private static void DecodeLA4(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            if (i >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            // The high nibble holds alpha and the low nibble holds luminance.
            byte a = (byte)((data[i] >> 4) * 17);
            byte l = (byte)((data[i] & 0xF) * 17);
            SetPixel(pixels, w, h, x, y, l, l, l, a);
        }
    }

    private static void DecodeL4(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            int byteIdx = i / 2;
            if (byteIdx >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            // Two texels share a byte: even indices take the low nibble and odd indices the high
            // nibble.
            byte l = ((i % 2) == 0) ? (byte)((data[byteIdx] & 0xF) * 17) : (byte)((data[byteIdx] >> 4) * 17);
            SetPixel(pixels, w, h, x, y, l, l, l, 255);
        }
    }

    private static void DecodeA4(byte[] data, byte[] pixels, int w, int h)
    {
        int pixelCount = w * h;
        for (int i = 0; i < pixelCount; i++)
        {
            int byteIdx = i / 2;
            if (byteIdx >= data.Length) break;
            var (x, y) = TiledToLinear(i, w);
            // Same nibble order as L4, but the value goes to alpha over white.
            byte a = ((i % 2) == 0) ? (byte)((data[byteIdx] & 0xF) * 17) : (byte)((data[byteIdx] >> 4) * 17);
            SetPixel(pixels, w, h, x, y, 255, 255, 255, a);
        }
    }

    // ─── ETC1 / ETC1A4 ──────────────────────────────────────────────

    private static readonly int[][] EtcModifiers = new int[][]
    {
        new[] {2, 8}, new[] {5, 17}, new[] {9, 29},
        new[] {13, 42}, new[] {18, 60}, new[] {24, 80},
        new[] {33, 106}, new[] {47, 183},
    };

    private static void DecodeETC1(byte[] data, byte[] pixels, int width, int height, bool hasAlpha)
    {
        // Each 4x4 block has 8 bytes of color; ETC1A4 puts 8 bytes of alpha before them, making
        // 16.
        int blockBytes = hasAlpha ? 16 : 8;
        int blocksX = (width + 3) / 4;
        int blocksY = (height + 3) / 4;

        // 3DS PICA/ETC1: 2x2 block groups stored in Morton order
        int groupsX = (blocksX + 1) / 2;
        int groupsY = (blocksY + 1) / 2;
        int blockIdx = 0;

        for (int gy = 0; gy < groupsY; gy++)
        {
            for (int gx = 0; gx < groupsX; gx++)
            {
                for (int mt = 0; mt < 4; mt++)
                {
                    // Within a group, blocks go top-left, bottom-left, top-right, bottom-right,
                    // because mt bit 0 moves down and bit 1 moves right.
                    int subX = (mt >> 1) & 1, subY = mt & 1;
                    int blockX = gx * 2 + subX, blockY = gy * 2 + subY;

                    if (blockX >= blocksX || blockY >= blocksY)
                    {
                        // Blocks off the image in a partial group still take a slot in the data,
                        // so the index advances without decoding. For example, a width of 12 gives
                        // 3 blocks across and 2 group columns, and each group in the second column
                        // skips its right-hand pair.
                        blockIdx++;
                        continue;
                    }

                    int offset = blockIdx * blockBytes;
                    // Truncated data stops all decoding at the first incomplete block.
                    if (offset + blockBytes > data.Length) return;

                    ulong alpha = ulong.MaxValue;
                    int colorOffset = offset;

                    if (hasAlpha)
                    {
                        alpha = BitConverter.ToUInt64(data, offset);
                        colorOffset = offset + 8;
                    }

                    // Each 8-byte half is read as one 64-bit value through BitConverter, and
                    // DecodeETC1Block counts its bit positions within that value.
                    DecodeETC1Block(BitConverter.ToUInt64(data, colorOffset), alpha, hasAlpha, pixels, width, height, blockX * 4, blockY * 4);
                    blockIdx++;
                }
            }
        }
    }

    private static void DecodeETC1Block(ulong block, ulong alpha, bool hasAlpha,
                                          byte[] pixels, int w, int h, int bx, int by)
    {
        // Bit 32 chooses how the block splits into two halves, and bit 33 chooses differential or
        // individual color coding.
        bool flipBit = ((block >> 32) & 1) == 1;

        int r1, g1, b1, r2, g2, b2;
        if ((block >> 33 & 1) == 1)
        {
            // Differential
            r1 = (int)((block >> 59) & 0x1F);
            g1 = (int)((block >> 51) & 0x1F);
            b1 = (int)((block >> 43) & 0x1F);
            // The second half's color is the first half's plus a signed 3-bit delta per channel,
            // computed in 5-bit form before expansion.
            int dr = SignExtend3((int)((block >> 56) & 7));
            int dg = SignExtend3((int)((block >> 48) & 7));
            int db = SignExtend3((int)((block >> 40) & 7));
            r2 = r1 + dr; g2 = g1 + dg; b2 = b1 + db;
            // Expand 5-bit to 8-bit
            r1 = Extend5To8(r1); g1 = Extend5To8(g1); b1 = Extend5To8(b1);
            r2 = Extend5To8(r2); g2 = Extend5To8(g2); b2 = Extend5To8(b2);
        }
        else
        {
            // Individual 4-bit
            r1 = (int)((block >> 60) & 0xF) * 17;
            g1 = (int)((block >> 52) & 0xF) * 17;
            b1 = (int)((block >> 44) & 0xF) * 17;
            r2 = (int)((block >> 56) & 0xF) * 17;
            g2 = (int)((block >> 48) & 0xF) * 17;
            b2 = (int)((block >> 40) & 0xF) * 17;
        }

        // Each half picks its own row of EtcModifiers: bits 37..39 for the first half and bits
        // 34..36 for the second.
        int tableA = (int)((block >> 37) & 7);
        int tableB = (int)((block >> 34) & 7);

        for (int y = 0; y < 4; y++)
        {
            for (int x = 0; x < 4; x++)
            {
                int pixelX = bx + x, pixelY = by + y;
                if (pixelX >= w || pixelY >= h) continue;

                // With flip set, the halves are rows 0-1 and rows 2-3; otherwise they are columns
                // 0-1 and columns 2-3.
                bool useSub2 = flipBit ? y >= 2 : x >= 2;
                int r = useSub2 ? r2 : r1;
                int g = useSub2 ? g2 : g1;
                int b = useSub2 ? b2 : b1;
                int tableIdx = useSub2 ? tableB : tableA;

                // Selector indices run down each column as x*4+y. The high bit sits at 16 plus the
                // index and the low bit at the index itself, both in the lower 32 bits of the
                // block.
                int pixelIdx = x * 4 + y;
                int msbBit = (int)((block >> (16 + pixelIdx)) & 1);
                int lsbBit = (int)((block >> pixelIdx) & 1);
                int modifierIdx = (msbBit << 1) | lsbBit;

                // Selectors 0 and 1 add the small or large step, and 2 and 3 subtract them; for
                // example, table 0 with selector 3 turns a base of 200 into 192.
                int mod = modifierIdx switch
                {
                    0 => EtcModifiers[tableIdx][0],
                    1 => EtcModifiers[tableIdx][1],
                    2 => -EtcModifiers[tableIdx][0],
                    3 => -EtcModifiers[tableIdx][1],
                    _ => 0,
                };

                // Clamping keeps results such as 250+17 from wrapping when cast to byte.
                byte outR = (byte)Math.Clamp(r + mod, 0, 255);
                byte outG = (byte)Math.Clamp(g + mod, 0, 255);
                byte outB = (byte)Math.Clamp(b + mod, 0, 255);
                byte outA = 255;

                if (hasAlpha)
                {
                    // For pixel (1, 2) the index is 6, so its alpha comes from bits 24..27.
                    int alphaIdx = (x * 4 + y) * 4;
                    // Four alpha bits per pixel, in the same x*4+y order, scaled by 17.
                    ulong alphaVal = (alpha >> alphaIdx) & 0x0F;
                    outA = (byte)(alphaVal * 17);
                }

                SetPixel(pixels, w, h, pixelX, pixelY, outR, outG, outB, outA);
            }
        }
    }

    private static int SignExtend3(int val)
    {
        // Maps 4..7 to -4..-1; for example, 6 becomes -2.
        if ((val & 4) != 0) return val - 8;
        return val;
    }

    /// <summary>
    /// Copies the top three bits into the freed low bits, so 31 maps to 255 and 16 maps to 132.
    /// </summary>
    private static int Extend5To8(int val) => (val << 3) | (val >> 2);
}
