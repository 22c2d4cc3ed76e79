using Godot;
using System;
using System.Collections.Generic;
using System.IO;

namespace TorvaNo.Battle3D.Garc;

/// <summary>
/// Extrae texturas de un archivo BCH (Pokémon 3DS model container).
/// Formato BCH: header con root (secciones) y commands (texture defs).
/// Usa command parsing + Tex3dsDecoder.
/// </summary>
public static class BchTextureReader
{
	public class TextureInfo
	{
		public string Name;
		public int Width;
		public int Height;
		public Tex3dsDecoder.TexFormat Format;
		public Godot.Image? Image;
	}

	/// <summary>
	/// Extrae todas las texturas de un archivo BCH.
	/// Parsea el command list para obtener width, height, format y raw data.
	/// </summary>
	public static List<TextureInfo> ExtractTextures(byte[] bchData)
	{
		var textures = new List<TextureInfo>();

		if (bchData == null || bchData.Length < 0x44)
			return textures;

		// Verificar magic
		if (bchData[0] != 'B' || bchData[1] != 'C' || bchData[2] != 'H' || bchData[3] != 0x00)
			return textures;

		try
		{
			using var ms = new MemoryStream(bchData);
			using var r = new BinaryReader(ms);

			// Header BCH
			r.ReadUInt32(); // Magic "BCH\0"
			r.ReadByte(); // Version
			var backwardAddressing = r.ReadByte();
			r.ReadUInt16(); // Flags
			var rootOffset = r.ReadUInt32(); // root
			var stringTableOffset = r.ReadUInt32(); // String Table Offset
			var commandsOffset = r.ReadUInt32(); // commands
			var rawDataOffset = r.ReadUInt32(); // raw data

			// A backward-addressing value above 32 puts one extra word in the header here and
			// again after the unused fields.
			if (backwardAddressing > 32)
				r.ReadUInt32();

			// Resto del header (no usado)
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();

			if (backwardAddressing > 32)
				r.ReadUInt32();

			// Root: entradas previas a la sección de texturas (no usadas)
			ms.Position = rootOffset;

			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			// These offsets are relative to rootOffset; name offsets are relative to the string
			// table.
			var texsDescOff = r.ReadUInt32(); // textures descriptions offset (relative)
			var numTexs = r.ReadUInt32(); // number of textures
			var texsListOff = r.ReadUInt32(); // textures names list offset (relative)

			if (numTexs == 0)
				return textures;

			// Leer offsets de descripción de textures
			var texDescAddrs = new uint[numTexs];
			ms.Position = rootOffset + texsDescOff;
			for (int i = 0; i < numTexs; i++)
				texDescAddrs[i] = r.ReadUInt32();

			// Leer nombres de textures (offsets relativos a la string table)
			var texNames = new string[numTexs];
			ms.Position = rootOffset + texsListOff;
			for (int i = 0; i < numTexs; i++)
			{
				var nameRelOff = r.ReadUInt32();
				// The position is saved because reading the name moves the stream away from the
				// offset list.
				long saved = ms.Position;
				ms.Position = stringTableOffset + nameRelOff;
				texNames[i] = ReadNullTermString(r);
				ms.Position = saved;
			}

			// Parsear cada textura: command data + raw data
			for (int t = 0; t < numTexs; t++)
			{
				try
				{
					var info = ExtractSingleTexture(r, ms, rootOffset + texDescAddrs[t],
						commandsOffset, rawDataOffset, texNames[t]);
					if (info != null)
						textures.Add(info);
				}
				catch { /* skip corrupt texture */ }
			}
		}
		catch { /* BCH parsing failed */ }

		return textures;
	}

	/// <summary>
	/// Parsea comandos de una textura individual del command list.
	/// Extrae width, height, format y raw data offset.
	/// </summary>
	private static TextureInfo? ExtractSingleTexture(BinaryReader r, MemoryStream ms,
		uint texDescAddr, uint commandsAddr, uint rawDataAddr, string name)
	{
		ms.Position = texDescAddr;

		// Leer offset a los comandos de esta textura
		var cmdsRelativeOff = r.ReadUInt32();

		r.ReadUInt32();
		r.ReadUInt32();
		var cmdListLen = r.ReadUInt32();

		// Seek to command list
		ms.Position = commandsAddr + cmdsRelativeOff;

		// Command parsing state
		int width = 0, height = 0;
		uint rawDataOffset = 0;
		Tex3dsDecoder.TexFormat format = Tex3dsDecoder.TexFormat.RGBA8;

		// Estimar el tamaño de la command list
		int commandScanLimit = (int)Math.Min(
			(long)(cmdListLen > 0 ? cmdListLen * 8 : 256u),
			ms.Length - ms.Position);

		int scanned = 0;
		while (scanned < commandScanLimit && ms.Position + 8 <= ms.Length)
		{
			uint val = r.ReadUInt32();
			uint cmd = r.ReadUInt32();
			scanned += 8;

			switch (cmd & 0xFFFF)
			{
				case 0x0082: // TryOptSetTextureDimensions: packed width/height
					// The high 16 bits hold the width and the low 16 bits the height; 0x00800040
					// gives 128 x 64.
					height = (int)(val & 0xFFFF);
					width = (int)((val >> 16) & 0xFFFF);
					break;

				case 0x0085: // TextureOptsDataAddr: raw data offset
					rawDataOffset = val;
					break;

				case 0x008E: // TextureFormat
					format = (Tex3dsDecoder.TexFormat)(val & 0xF);
					break;

				case 0x0092: // TryOptSetTextureDimensions2 (set_4)
					// These secondary commands only fill values the primary commands left unset.
					if (width == 0)
					{
						height = (int)(val & 0xFFFF);
						width = (int)((val >> 16) & 0xFFFF);
					}
					break;

				case 0x0095: // TextureOptsDataAddr (set_4)
					if (rawDataOffset == 0)
						rawDataOffset = val;
					break;

				case 0x009E: // TryOptSetTextureFormat (set_4)
					if (width > 0 && (int)format == 0)
						format = (Tex3dsDecoder.TexFormat)(val & 0xF);
					break;
			}
		}

		// Sizes outside 1..1024 are treated as unparsed and the texture is skipped.
		if (width <= 0 || height <= 0 || width > 1024 || height > 1024)
			return null;

		// Calcular tamaño de raw data
		int bpp = GetBitsPerPixel(format);
		// For 4-bit formats 64 x 64 gives 64*64*4/8 = 2048 bytes.
		int rawSize = width * height * bpp / 8;
		if (rawSize <= 0)
			return null;

		// Calcular raw data position y saltarse a ella
		long absRawAddr = rawDataAddr + (rawDataOffset & 0x00FFFFFF);
		if (absRawAddr + rawSize > ms.Length)
		{
			// Fallback: try relative data start
			absRawAddr = rawDataAddr + rawDataOffset;
			if (absRawAddr + rawSize > ms.Length)
				return null;
		}

		ms.Position = absRawAddr;
		byte[] raw = r.ReadBytes(rawSize);

		// Decodificar
		var img = Tex3dsDecoder.Decode(raw, width, height, format);
		if (img == null)
			return null;

		return new TextureInfo
		{
			Name = name,
			Width = width,
			Height = height,
			Format = format,
			Image = img,
		};
	}

	/// <summary>
	/// Verifica si el BCH tiene texturas antes de intentar extraerlas.
	/// </summary>
	public static bool HasTextures(byte[] bchData)
	{
		// Only the size and magic are checked here; the texture count is not read.
		if (bchData == null || bchData.Length < 0x44) return false;
		if (bchData[0] != 'B' || bchData[1] != 'C' || bchData[2] != 'H' || bchData[3] != 0x00) return false;

		return true;
	}

	private static int GetBitsPerPixel(Tex3dsDecoder.TexFormat format)
	{
		return format switch
		{
			Tex3dsDecoder.TexFormat.RGBA8 => 32,
			Tex3dsDecoder.TexFormat.RGB8 => 24,
			Tex3dsDecoder.TexFormat.RGBA5551 => 16,
			Tex3dsDecoder.TexFormat.RGB565 => 16,
			Tex3dsDecoder.TexFormat.RGBA4 => 16,
			Tex3dsDecoder.TexFormat.LA8 => 16,
			Tex3dsDecoder.TexFormat.HiLo8 => 16,
			Tex3dsDecoder.TexFormat.L8 => 8,
			Tex3dsDecoder.TexFormat.A8 => 8,
			Tex3dsDecoder.TexFormat.LA4 => 8,
			Tex3dsDecoder.TexFormat.L4 => 4,
			Tex3dsDecoder.TexFormat.A4 => 4,
			Tex3dsDecoder.TexFormat.ETC1 => 4,
			Tex3dsDecoder.TexFormat.ETC1A4 => 8,
			_ => 32,
		};
	}

	private static string ReadNullTermString(BinaryReader r)
	{
		// Each byte maps directly to one char, so only single-byte characters come through
		// unchanged.
		var bytes = new System.Collections.Generic.List<char>();
		while (r.BaseStream.Position < r.BaseStream.Length)
		{
			byte b = r.ReadByte();
			if (b == 0) break;
			bytes.Add((char)b);
		}
		return new string(bytes.ToArray());
	}
}
