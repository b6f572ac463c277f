// Stand-in for Android's Bitmap: a width x height grid of ARGB pixels. The pixels are kept only once
// something writes or reads them (SetPixels, a Canvas, a decoded PNG), so large blank bitmaps cost
// nothing; Compress writes PNG (and a baseline JPEG for CompressFormat.Jpeg).
using System;
using System.IO;

namespace Android.Graphics
{
	public sealed class Bitmap : Java.Lang.Object, Android.OS.IParcelable
	{
		int[] pixels;

		Bitmap (int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new Java.Lang.IllegalArgumentException ("width and height must be > 0");
			Width = width;
			Height = height;
			BitmapConfig = config ?? Config.Argb8888;
		}

		internal Bitmap (int width, int height, int[] pixels) : this (width, height, Config.Argb8888)
		{
			this.pixels = pixels;
		}

		public int Width { get; }
		public int Height { get; }
		Config BitmapConfig { get; }
		public bool IsRecycled { get; private set; }

		/// <summary>The density (dpi) the bitmap is meant for: the screen's unless set.</summary>
		public int Density { get; set; } = (int) Android.Util.DisplayMetrics.Screen.DensityDpi;

		public sealed class Config : Java.Lang.Object
		{
			Config (string name) { Name = name; }
			public string Name { get; }
			public static readonly Config Argb8888 = new Config ("ARGB_8888");
			public override string ToString () => Name;
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			CompressFormat (string name) { Name = name; }
			public string Name { get; }
			public static readonly CompressFormat Jpeg = new CompressFormat ("JPEG");
			public static readonly CompressFormat Png = new CompressFormat ("PNG");
			public override string ToString () => Name;
		}

		/// <summary>The pixels, row by row (allocated, transparent, on first use).</summary>
		internal int[] Pixels => pixels ??= new int[Width * Height];

		// ---- making bitmaps ----

		public static Bitmap CreateBitmap (int width, int height, Config config) => new Bitmap (width, height, config);

		public static Bitmap CreateBitmap (Bitmap source, int x, int y, int width, int height) =>
			CreateBitmap (source, x, y, width, height, null, false);

		public static Bitmap CreateBitmap (Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			if (x < 0 || y < 0 || x + width > source.Width || y + height > source.Height)
				throw new Java.Lang.IllegalArgumentException ("x + width must be <= bitmap.width() and y + height must be <= bitmap.height()");
			if (m == null || m.IsIdentity) {
				if (x == 0 && y == 0 && width == source.Width && height == source.Height)
					return source;
				var result = new Bitmap (width, height, source.BitmapConfig);
				if (source.pixels != null)
					for (int row = 0; row < height; row++)
						Array.Copy (source.pixels, (y + row) * source.Width + x, result.Pixels, row * width, width);
				return result;
			}
			var bounds = m.MapRect (new RectF (0, 0, width, height));
			int w = Math.Max (1, (int) Math.Round (bounds.Width ()));
			int h = Math.Max (1, (int) Math.Round (bounds.Height ()));
			var dst = new Bitmap (w, h, source.BitmapConfig);
			if (source.pixels != null) {
				var placed = new Matrix (m);
				placed.PostTranslate (-bounds.Left, -bounds.Top);
				var canvas = new Canvas (dst);
				canvas.DrawBitmap (source, new Rect (x, y, x + width, y + height), placed);
			}
			return dst;
		}

		public static Bitmap CreateScaledBitmap (Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (dstWidth == src.Width && dstHeight == src.Height)
				return src;
			var dst = new Bitmap (dstWidth, dstHeight, src.BitmapConfig);
			if (src.pixels != null)
				for (int y = 0; y < dstHeight; y++) {
					int sy = Math.Min (src.Height - 1, (int) ((long) y * src.Height / dstHeight));
					for (int x = 0; x < dstWidth; x++) {
						int sx = Math.Min (src.Width - 1, (int) ((long) x * src.Width / dstWidth));
						dst.Pixels[y * dstWidth + x] = src.pixels[sy * src.Width + sx];
					}
				}
			return dst;
		}

		public Config GetConfig () => BitmapConfig;

		public Bitmap Copy (Config config, bool isMutable)
		{
			var copy = new Bitmap (Width, Height, config ?? BitmapConfig);
			if (pixels != null)
				copy.pixels = (int[]) pixels.Clone ();
			return copy;
		}

		// ---- pixels ----

		public int GetPixel (int x, int y) => Pixels[y * Width + x];

		public void SetPixels (int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			var p = Pixels;
			for (int row = 0; row < height; row++)
				Array.Copy (pixels, offset + row * stride, p, (y + row) * Width + x, width);
		}

		// ---- encoding ----

		public bool Compress (CompressFormat format, int quality, Stream stream)
		{
			byte[] data = format == CompressFormat.Jpeg ? JpegCodec.Encode (this, quality) : PngCodec.Encode (this);
			stream.Write (data, 0, data.Length);
			return true;
		}

		public void Recycle ()
		{
			IsRecycled = true;
			pixels = null;
		}
	}
}
