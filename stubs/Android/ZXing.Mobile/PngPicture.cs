// Stands in for the camera frame that the ZXing.Net.Mobile scanner reads: a PNG picture, decoded
// here to 32-bit pixels (all PNG colour types and bit depths, interlaced or not) so that ZXing.Net
// can look for a barcode in it.
using System;
using System.IO;
using System.IO.Compression;

namespace ZXing.Mobile
{
	internal sealed class PngPicture
	{
		public int Width { get; private set; }
		public int Height { get; private set; }
		/// <summary>Pixels as B, G, R, A bytes, row by row.</summary>
		public byte[] Bgra { get; private set; }

		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		public static PngPicture Load (string path) => Decode (File.ReadAllBytes (path));

		public static PngPicture Decode (byte[] file)
		{
			if (file.Length < 8 || !file.AsSpan (0, 8).SequenceEqual (Signature))
				throw new InvalidDataException ("not a PNG picture");
			int pos = 8, width = 0, height = 0, depth = 0, colour = 0, interlace = 0;
			byte[] palette = null, paletteAlpha = null, transparentKey = null;
			var idat = new MemoryStream ();
			while (pos + 8 <= file.Length) {
				int length = ReadInt (file, pos);
				string type = System.Text.Encoding.ASCII.GetString (file, pos + 4, 4);
				int data = pos + 8;
				if (length < 0 || data + length > file.Length)
					throw new InvalidDataException ("truncated PNG chunk " + type);
				switch (type) {
				case "IHDR":
					width = ReadInt (file, data);
					height = ReadInt (file, data + 4);
					depth = file[data + 8];
					colour = file[data + 9];
					interlace = file[data + 12];
					break;
				case "PLTE":
					palette = file.AsSpan (data, length).ToArray ();
					break;
				case "tRNS":
					if (colour == 3)
						paletteAlpha = file.AsSpan (data, length).ToArray ();
					else
						transparentKey = file.AsSpan (data, length).ToArray ();
					break;
				case "IDAT":
					idat.Write (file, data, length);
					break;
				}
				pos = data + length + 4;
				if (type == "IEND")
					break;
			}
			if (width <= 0 || height <= 0)
				throw new InvalidDataException ("PNG picture without a header");
			if (colour == 3 && palette == null)
				throw new InvalidDataException ("PNG palette picture without a palette");

			byte[] raw;
			idat.Position = 0;
			using (var z = new ZLibStream (idat, CompressionMode.Decompress))
			using (var o = new MemoryStream ()) {
				z.CopyTo (o);
				raw = o.ToArray ();
			}

			int channels = colour switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => throw new InvalidDataException ("PNG colour type " + colour) };
			int bitsPerPixel = channels * depth;
			int bytesPerPixel = Math.Max (1, bitsPerPixel / 8);
			var picture = new PngPicture { Width = width, Height = height, Bgra = new byte[width * height * 4] };

			int offset = 0;
			if (interlace == 0) {
				picture.Pass (raw, ref offset, 0, 0, 1, 1, width, height, depth, colour, bitsPerPixel, bytesPerPixel, palette, paletteAlpha, transparentKey);
			} else {
				int[] sx = { 0, 4, 0, 2, 0, 1, 0 }, sy = { 0, 0, 4, 0, 2, 0, 1 }, dx = { 8, 8, 4, 4, 2, 2, 1 }, dy = { 8, 8, 8, 4, 4, 2, 2 };
				for (int p = 0; p < 7; p++) {
					int pw = (width - sx[p] + dx[p] - 1) / dx[p], ph = (height - sy[p] + dy[p] - 1) / dy[p];
					if (pw > 0 && ph > 0)
						picture.Pass (raw, ref offset, sx[p], sy[p], dx[p], dy[p], pw, ph, depth, colour, bitsPerPixel, bytesPerPixel, palette, paletteAlpha, transparentKey);
				}
			}
			return picture;
		}

		void Pass (byte[] raw, ref int offset, int x0, int y0, int stepX, int stepY, int pw, int ph, int depth, int colour,
			int bitsPerPixel, int bytesPerPixel, byte[] palette, byte[] paletteAlpha, byte[] transparentKey)
		{
			int stride = (pw * bitsPerPixel + 7) / 8;
			var prev = new byte[stride];
			var line = new byte[stride];
			for (int row = 0; row < ph; row++) {
				if (offset + 1 + stride > raw.Length)
					throw new InvalidDataException ("truncated PNG image data");
				int filter = raw[offset++];
				Array.Copy (raw, offset, line, 0, stride);
				offset += stride;
				Unfilter (filter, line, prev, bytesPerPixel);
				for (int col = 0; col < pw; col++)
					SetPixel (x0 + col * stepX, y0 + row * stepY, Sample (line, col, depth, colour, palette, paletteAlpha, transparentKey));
				(prev, line) = (line, prev);
			}
		}

		static void Unfilter (int filter, byte[] line, byte[] prev, int bpp)
		{
			for (int i = 0; i < line.Length; i++) {
				int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
				int v = filter switch {
					0 => 0,
					1 => a,
					2 => b,
					3 => (a + b) / 2,
					4 => Paeth (a, b, c),
					_ => throw new InvalidDataException ("PNG filter " + filter),
				};
				line[i] = (byte) (line[i] + v);
			}
		}

		static int Paeth (int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs (p - a), pb = Math.Abs (p - b), pc = Math.Abs (p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		// One pixel as (r, g, b, a), 8 bits each.
		static (byte r, byte g, byte b, byte a) Sample (byte[] line, int col, int depth, int colour, byte[] palette, byte[] paletteAlpha, byte[] key)
		{
			int Channel (int index, int channels)
			{
				if (depth == 8)
					return line[col * channels + index];
				if (depth == 16)
					return line[(col * channels + index) * 2];
				int bitPos = (col * channels + index) * depth;
				int value = (line[bitPos / 8] >> (8 - depth - bitPos % 8)) & ((1 << depth) - 1);
				return colour == 3 ? value : value * 255 / ((1 << depth) - 1);
			}
			int Raw16 (int index, int channels) => depth == 16 ? (line[(col * channels + index) * 2] << 8) | line[(col * channels + index) * 2 + 1] : -1;
			bool KeyMatches (params int[] indices)
			{
				if (key == null)
					return false;
				for (int i = 0; i < indices.Length; i++) {
					int k = (key[i * 2] << 8) | key[i * 2 + 1];
					int v = depth == 16 ? Raw16 (indices[i], indices.Length) : depth == 8 ? line[col * indices.Length + indices[i]] : RawLow (indices[i], indices.Length);
					if (k != v)
						return false;
				}
				return true;
			}
			int RawLow (int index, int channels)
			{
				int bitPos = (col * channels + index) * depth;
				return (line[bitPos / 8] >> (8 - depth - bitPos % 8)) & ((1 << depth) - 1);
			}
			switch (colour) {
			case 0: {
					byte g = (byte) Channel (0, 1);
					return (g, g, g, KeyMatches (0) ? (byte) 0 : (byte) 255);
				}
			case 2:
				return ((byte) Channel (0, 3), (byte) Channel (1, 3), (byte) Channel (2, 3), KeyMatches (0, 1, 2) ? (byte) 0 : (byte) 255);
			case 3: {
					int i = Channel (0, 1);
					if (i * 3 + 2 >= palette.Length)
						return (0, 0, 0, 255);
					byte alpha = paletteAlpha != null && i < paletteAlpha.Length ? paletteAlpha[i] : (byte) 255;
					return (palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], alpha);
				}
			case 4: {
					byte g = (byte) Channel (0, 2);
					return (g, g, g, (byte) Channel (1, 2));
				}
			default:
				return ((byte) Channel (0, 4), (byte) Channel (1, 4), (byte) Channel (2, 4), (byte) Channel (3, 4));
			}
		}

		void SetPixel (int x, int y, (byte r, byte g, byte b, byte a) p)
		{
			int i = (y * Width + x) * 4;
			// Transparent parts are seen against white, as on a screen or paper.
			Bgra[i] = Blend (p.b, p.a);
			Bgra[i + 1] = Blend (p.g, p.a);
			Bgra[i + 2] = Blend (p.r, p.a);
			Bgra[i + 3] = 255;
		}

		static byte Blend (byte c, byte a) => (byte) ((c * a + 255 * (255 - a)) / 255);

		static int ReadInt (byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
	}
}
