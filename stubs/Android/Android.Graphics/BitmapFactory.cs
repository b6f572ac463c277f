// Stand-in for Android's BitmapFactory: makes Bitmaps from PNG and JPEG data (files, streams, byte
// arrays, the app's drawable resources). PNG pixels are decoded; a JPEG gives its size with blank pixels.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Graphics
{
	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeByteArray (byte[] data, int offset, int length) => DecodeByteArray (data, offset, length, null);

		public static Bitmap DecodeByteArray (byte[] data, int offset, int length, Options opts)
		{
			if (data == null || offset < 0 || length < 0 || offset + length > data.Length)
				throw new Java.Lang.IndexOutOfBoundsException ("offset or length out of range");
			bool bounds = opts != null && opts.InJustDecodeBounds;
			Bitmap bitmap;
			int w, h;
			string mime;
			try {
				bitmap = ImageCodec.Decode (data, offset, length, bounds, out w, out h, out mime);
			} catch (Exception) {
				bitmap = null;
				w = h = -1;
				mime = null;
			}
			if (opts != null) {
				opts.OutWidth = w;
				opts.OutHeight = h;
			}
			if (bounds || bitmap == null)
				return null;
			int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			if (sample > 1) {
				int p = 1;
				while (p * 2 <= sample)
					p *= 2;
				bitmap = Bitmap.CreateScaledBitmap (bitmap, Math.Max (1, bitmap.Width / p), Math.Max (1, bitmap.Height / p), false);
			}
			return bitmap;
		}

		public static Task<Bitmap> DecodeByteArrayAsync (byte[] data, int offset, int length) =>
			Task.Run (() => DecodeByteArray (data, offset, length));

		public static Bitmap DecodeFile (string pathName) => DecodeFile (pathName, null);

		public static Bitmap DecodeFile (string pathName, Options opts)
		{
			byte[] data;
			try {
				data = File.ReadAllBytes (pathName);
			} catch (Exception) {
				return null;
			}
			return DecodeByteArray (data, 0, data.Length, opts);
		}

		public static Task<Bitmap> DecodeFileAsync (string pathName) => Task.Run (() => DecodeFile (pathName));
		public static Task<Bitmap> DecodeFileAsync (string pathName, Options opts) => Task.Run (() => DecodeFile (pathName, opts));

		public static Bitmap DecodeResource (Android.Content.Res.Resources res, int id) => DecodeResource (res, id, null);

		/// <summary>The app's drawable resource (its PNG file), or null when it has no image file.</summary>
		public static Bitmap DecodeResource (Android.Content.Res.Resources res, int id, Options opts)
		{
			string file = Android.Graphics.Drawables.Drawable.ResourceFile (id);
			return file == null || file.EndsWith (".xml", StringComparison.OrdinalIgnoreCase) ? null : DecodeFile (file, opts);
		}

		public static Bitmap DecodeStream (Stream stream, Rect outPadding, Options opts)
		{
			if (stream == null)
				return null;
			var ms = new MemoryStream ();
			stream.CopyTo (ms);
			var data = ms.ToArray ();
			return DecodeByteArray (data, 0, data.Length, opts);
		}
	}
}
