// Image file formats for the Bitmap stand-in: PNG written in full and read when 8-bit RGB or RGBA,
// JPEG written as baseline (4:4:4, standard tables) and read for its size only (its pixels are left blank).
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
	static class ImageCodec
	{
		/// <summary>Width and height of a PNG or JPEG, and the bitmap (null when the data is neither).</summary>
		public static Bitmap Decode (byte[] data, int offset, int length, bool boundsOnly, out int width, out int height, out string mimeType)
		{
			width = height = -1;
			mimeType = null;
			if (PngCodec.IsPng (data, offset, length)) {
				mimeType = "image/png";
				return PngCodec.Decode (data, offset, length, boundsOnly, out width, out height);
			}
			if (JpegCodec.ReadSize (data, offset, length, out width, out height)) {
				mimeType = "image/jpeg";
				return boundsOnly ? null : new Bitmap (width, height, null);
			}
			return null;
		}
	}

	static class PngCodec
	{
		static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		public static bool IsPng (byte[] d, int off, int len)
		{
			if (len < 8)
				return false;
			for (int i = 0; i < 8; i++)
				if (d[off + i] != signature[i])
					return false;
			return true;
		}

		static int BE32 (byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

		public static Bitmap Decode (byte[] d, int off, int len, bool boundsOnly, out int width, out int height)
		{
			width = height = -1;
			int end = off + len, p = off + 8;
			int bitDepth = 0, colorType = 0, interlace = 0;
			var idat = new MemoryStream ();
			while (p + 8 <= end) {
				int chunkLen = BE32 (d, p);
				string type = System.Text.Encoding.ASCII.GetString (d, p + 4, 4);
				int data = p + 8;
				if (chunkLen < 0 || data + chunkLen > end)
					break;
				if (type == "IHDR") {
					width = BE32 (d, data);
					height = BE32 (d, data + 4);
					bitDepth = d[data + 8];
					colorType = d[data + 9];
					interlace = d[data + 12];
					if (boundsOnly)
						return null;
				} else if (type == "IDAT")
					idat.Write (d, data, chunkLen);
				else if (type == "IEND")
					break;
				p = data + chunkLen + 4;
			}
			if (width <= 0 || height <= 0)
				return null;
			// Read are the PNGs this device meets: 8-bit RGB or RGBA, not interlaced (the server's pictures
			// and those Compress writes). Any other gives a blank bitmap of its size.
			int bpp = colorType == 2 ? 3 : colorType == 6 ? 4 : 0;
			if (bitDepth != 8 || bpp == 0 || interlace != 0)
				return new Bitmap (width, height, null);
			int stride = width * bpp;
			byte[] raw;
			idat.Position = 0;
			using (var z = new ZLibStream (idat, CompressionMode.Decompress)) {
				raw = new byte[(stride + 1) * height];
				int read = 0, n;
				while (read < raw.Length && (n = z.Read (raw, read, raw.Length - read)) > 0)
					read += n;
			}
			var pixels = new int[width * height];
			var prev = new byte[stride];
			var cur = new byte[stride];
			for (int y = 0; y < height; y++) {
				int rowStart = y * (stride + 1);
				byte filter = raw[rowStart];
				Array.Copy (raw, rowStart + 1, cur, 0, stride);
				for (int i = 0; i < stride; i++) {
					int left = i >= bpp ? cur[i - bpp] : 0, up = prev[i], ul = i >= bpp ? prev[i - bpp] : 0;
					cur[i] = filter switch {
						1 => (byte) (cur[i] + left),
						2 => (byte) (cur[i] + up),
						3 => (byte) (cur[i] + ((left + up) >> 1)),
						4 => (byte) (cur[i] + Paeth (left, up, ul)),
						_ => cur[i],
					};
				}
				for (int x = 0; x < width; x++) {
					int o = x * bpp, a = bpp == 4 ? cur[o + 3] : 255;
					pixels[y * width + x] = (a << 24) | (cur[o] << 16) | (cur[o + 1] << 8) | cur[o + 2];
				}
				(prev, cur) = (cur, prev);
			}
			return new Bitmap (width, height, pixels);
		}

		static int Paeth (int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs (p - a), pb = Math.Abs (p - b), pc = Math.Abs (p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		public static byte[] Encode (Bitmap bitmap)
		{
			int w = bitmap.Width, h = bitmap.Height;
			var pixels = bitmap.Pixels;
			var raw = new MemoryStream ();
			using (var z = new ZLibStream (raw, CompressionLevel.Optimal, true)) {
				var row = new byte[1 + w * 4];
				for (int y = 0; y < h; y++) {
					row[0] = 0;
					for (int x = 0; x < w; x++) {
						int c = pixels[y * w + x];
						row[1 + x * 4] = (byte) (c >> 16);
						row[2 + x * 4] = (byte) (c >> 8);
						row[3 + x * 4] = (byte) c;
						row[4 + x * 4] = (byte) (c >> 24);
					}
					z.Write (row, 0, row.Length);
				}
			}
			var output = new MemoryStream ();
			output.Write (signature, 0, 8);
			var ihdr = new byte[13];
			PutBE32 (ihdr, 0, w);
			PutBE32 (ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			WriteChunk (output, "IHDR", ihdr);
			WriteChunk (output, "IDAT", raw.ToArray ());
			WriteChunk (output, "IEND", Array.Empty<byte> ());
			return output.ToArray ();
		}

		static void PutBE32 (byte[] d, int i, int v)
		{
			d[i] = (byte) (v >> 24); d[i + 1] = (byte) (v >> 16); d[i + 2] = (byte) (v >> 8); d[i + 3] = (byte) v;
		}

		static readonly uint[] crcTable = MakeCrcTable ();

		static uint[] MakeCrcTable ()
		{
			var t = new uint[256];
			for (uint n = 0; n < 256; n++) {
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xedb88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		static void WriteChunk (Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			PutBE32 (head, 0, data.Length);
			for (int i = 0; i < 4; i++)
				head[4 + i] = (byte) type[i];
			s.Write (head, 0, 8);
			s.Write (data, 0, data.Length);
			uint crc = 0xffffffffu;
			for (int i = 4; i < 8; i++)
				crc = crcTable[(crc ^ head[i]) & 0xff] ^ (crc >> 8);
			foreach (var b in data)
				crc = crcTable[(crc ^ b) & 0xff] ^ (crc >> 8);
			var tail = new byte[4];
			PutBE32 (tail, 0, (int) (crc ^ 0xffffffffu));
			s.Write (tail, 0, 4);
		}
	}

	static class JpegCodec
	{
		public static bool ReadSize (byte[] d, int off, int len, out int width, out int height)
		{
			width = height = -1;
			int end = off + len, p = off;
			if (len < 4 || d[p] != 0xff || d[p + 1] != 0xd8)
				return false;
			p += 2;
			while (p + 4 <= end) {
				if (d[p] != 0xff) {
					p++;
					continue;
				}
				int marker = d[p + 1];
				if (marker == 0xff) {
					p++;
					continue;
				}
				if (marker == 0xd8 || (marker >= 0xd0 && marker <= 0xd7) || marker == 0x01) {
					p += 2;
					continue;
				}
				int segLen = (d[p + 2] << 8) | d[p + 3];
				if (marker >= 0xc0 && marker <= 0xcf && marker != 0xc4 && marker != 0xc8 && marker != 0xcc) {
					if (p + 9 > end)
						return false;
					height = (d[p + 5] << 8) | d[p + 6];
					width = (d[p + 7] << 8) | d[p + 8];
					return width > 0 && height > 0;
				}
				if (marker == 0xd9 || marker == 0xda)
					return false;
				p += 2 + segLen;
			}
			return false;
		}

		// ---- baseline encoder ----

		static readonly int[] zigzag = {
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };

		static readonly int[] lumQ = {
			16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };

		static readonly int[] chrQ = {
			17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

		static readonly byte[] dcLumBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
		static readonly byte[] dcLumVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		static readonly byte[] dcChrBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		static readonly byte[] dcChrVals = dcLumVals;
		static readonly byte[] acLumBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
		static readonly byte[] acLumVals = {
			0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
			0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
			0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
			0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
			0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
			0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
			0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };
		static readonly byte[] acChrBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		static readonly byte[] acChrVals = {
			0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
			0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
			0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
			0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
			0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
			0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
			0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa };

		sealed class Huffman
		{
			public readonly int[] Code = new int[256];
			public readonly int[] Size = new int[256];

			public Huffman (byte[] bits, byte[] vals)
			{
				int code = 0, k = 0;
				for (int len = 1; len <= 16; len++) {
					for (int i = 0; i < bits[len - 1]; i++) {
						Code[vals[k]] = code++;
						Size[vals[k]] = len;
						k++;
					}
					code <<= 1;
				}
			}
		}

		sealed class BitWriter
		{
			readonly Stream s;
			int buffer, count;
			public BitWriter (Stream s) { this.s = s; }

			public void Write (int code, int size)
			{
				for (int i = size - 1; i >= 0; i--) {
					buffer = (buffer << 1) | ((code >> i) & 1);
					if (++count == 8) {
						s.WriteByte ((byte) buffer);
						if (buffer == 0xff)
							s.WriteByte (0);
						buffer = count = 0;
					}
				}
			}

			public void Flush ()
			{
				while (count != 0)
					Write (1, 1);
			}
		}

		static int[] ScaleTable (int[] table, int quality)
		{
			quality = Math.Clamp (quality, 1, 100);
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			var t = new int[64];
			for (int i = 0; i < 64; i++)
				t[i] = Math.Clamp ((table[i] * scale + 50) / 100, 1, 255);
			return t;
		}

		public static byte[] Encode (Bitmap bitmap, int quality)
		{
			int w = bitmap.Width, h = bitmap.Height;
			var pixels = bitmap.Pixels;
			var lq = ScaleTable (lumQ, quality);
			var cq = ScaleTable (chrQ, quality);
			var output = new MemoryStream ();
			void Marker (int m) { output.WriteByte (0xff); output.WriteByte ((byte) m); }
			void Word (int v) { output.WriteByte ((byte) (v >> 8)); output.WriteByte ((byte) v); }

			Marker (0xd8);
			Marker (0xe0); Word (16); output.Write (new byte[] { (byte) 'J', (byte) 'F', (byte) 'I', (byte) 'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 }, 0, 14);
			Marker (0xdb); Word (2 + 65 * 2);
			output.WriteByte (0); for (int i = 0; i < 64; i++) output.WriteByte ((byte) lq[zigzag[i]]);
			output.WriteByte (1); for (int i = 0; i < 64; i++) output.WriteByte ((byte) cq[zigzag[i]]);
			Marker (0xc0); Word (17); output.WriteByte (8); Word (h); Word (w); output.WriteByte (3);
			output.Write (new byte[] { 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 }, 0, 9);
			Marker (0xc4);
			Word (2 + 4 * 17 + dcLumVals.Length + acLumVals.Length + dcChrVals.Length + acChrVals.Length);
			void Table (int cls, byte[] bits, byte[] vals) { output.WriteByte ((byte) cls); output.Write (bits, 0, 16); output.Write (vals, 0, vals.Length); }
			Table (0x00, dcLumBits, dcLumVals); Table (0x10, acLumBits, acLumVals);
			Table (0x01, dcChrBits, dcChrVals); Table (0x11, acChrBits, acChrVals);
			Marker (0xda); Word (12); output.WriteByte (3);
			output.Write (new byte[] { 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 }, 0, 9);

			var dcL = new Huffman (dcLumBits, dcLumVals); var acL = new Huffman (acLumBits, acLumVals);
			var dcC = new Huffman (dcChrBits, dcChrVals); var acC = new Huffman (acChrBits, acChrVals);
			var bits = new BitWriter (output);
			int prevY = 0, prevCb = 0, prevCr = 0;
			var by = new double[64]; var bcb = new double[64]; var bcr = new double[64];
			for (int my = 0; my < h; my += 8)
				for (int mx = 0; mx < w; mx += 8) {
					for (int i = 0; i < 64; i++) {
						int px = Math.Min (w - 1, mx + (i & 7)), py = Math.Min (h - 1, my + (i >> 3));
						int c = pixels[py * w + px];
						int a = (c >> 24) & 0xff;
						// transparent pixels come out white, as on a white page
						double r = ((c >> 16) & 0xff) * a / 255.0 + 255 - a, g = ((c >> 8) & 0xff) * a / 255.0 + 255 - a, b = (c & 0xff) * a / 255.0 + 255 - a;
						by[i] = 0.299 * r + 0.587 * g + 0.114 * b - 128;
						bcb[i] = -0.168736 * r - 0.331264 * g + 0.5 * b;
						bcr[i] = 0.5 * r - 0.418688 * g - 0.081312 * b;
					}
					prevY = Block (bits, by, lq, prevY, dcL, acL);
					prevCb = Block (bits, bcb, cq, prevCb, dcC, acC);
					prevCr = Block (bits, bcr, cq, prevCr, dcC, acC);
				}
			bits.Flush ();
			Marker (0xd9);
			return output.ToArray ();
		}

		static int Category (int v)
		{
			v = Math.Abs (v);
			int n = 0;
			while (v > 0) { n++; v >>= 1; }
			return n;
		}

		static readonly double[] cosTable = MakeCosTable ();

		static double[] MakeCosTable ()
		{
			var t = new double[64];
			for (int x = 0; x < 8; x++)
				for (int u = 0; u < 8; u++)
					t[x * 8 + u] = Math.Cos ((2 * x + 1) * u * Math.PI / 16);
			return t;
		}

		static int Block (BitWriter bits, double[] block, int[] q, int prevDc, Huffman dc, Huffman ac)
		{
			// separable 2-D DCT: rows, then columns
			var tmp = new double[64];
			for (int y = 0; y < 8; y++)
				for (int u = 0; u < 8; u++) {
					double sum = 0;
					for (int x = 0; x < 8; x++)
						sum += block[y * 8 + x] * cosTable[x * 8 + u];
					tmp[y * 8 + u] = sum;
				}
			var coef = new int[64];
			for (int u = 0; u < 8; u++)
				for (int v = 0; v < 8; v++) {
					double sum = 0;
					for (int y = 0; y < 8; y++)
						sum += tmp[y * 8 + u] * cosTable[y * 8 + v];
					double cu = u == 0 ? Math.Sqrt (0.5) : 1, cv = v == 0 ? Math.Sqrt (0.5) : 1;
					coef[v * 8 + u] = (int) Math.Round (0.25 * cu * cv * sum / q[v * 8 + u]);
				}
			int diff = coef[0] - prevDc;
			int cat = Category (diff);
			bits.Write (dc.Code[cat], dc.Size[cat]);
			if (cat > 0)
				bits.Write (diff < 0 ? diff + (1 << cat) - 1 : diff, cat);
			int zeros = 0;
			for (int k = 1; k < 64; k++) {
				int v = coef[zigzag[k]];
				if (v == 0) {
					zeros++;
					continue;
				}
				while (zeros > 15) {
					bits.Write (ac.Code[0xf0], ac.Size[0xf0]);
					zeros -= 16;
				}
				int c = Category (v);
				int sym = (zeros << 4) | c;
				bits.Write (ac.Code[sym], ac.Size[sym]);
				bits.Write (v < 0 ? v + (1 << c) - 1 : v, c);
				zeros = 0;
			}
			if (zeros > 0)
				bits.Write (ac.Code[0], ac.Size[0]);
			return coef[0];
		}
	}
}
