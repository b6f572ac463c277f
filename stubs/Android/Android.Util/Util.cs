// Stand-in for Android.Util: the screen's DisplayMetrics, TypedValue and dimension units, Log (to the
// console's error stream) and Base64.
using System;

namespace Android.Util
{
	public enum DisplayMetricsDensity
	{
		Xxhigh = 480,
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>The device's screen: 1080 x 1920 pixels at 480 dpi (density 3).</summary>
		internal static DisplayMetrics Screen { get; } = new DisplayMetrics {
			WidthPixels = 1080,
			HeightPixels = 1920,
			Density = 3f,
			ScaledDensity = 3f,
			DensityDpi = DisplayMetricsDensity.Xxhigh,
			Xdpi = 480f,
		};

		public DisplayMetrics () { }

		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; }
		public float ScaledDensity { get; set; }
		public DisplayMetricsDensity DensityDpi { get; set; }
		public float Xdpi { get; set; }

		public void SetTo (DisplayMetrics o)
		{
			WidthPixels = o.WidthPixels;
			HeightPixels = o.HeightPixels;
			Density = o.Density;
			ScaledDensity = o.ScaledDensity;
			DensityDpi = o.DensityDpi;
			Xdpi = o.Xdpi;
		}
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5,
	}

	public class TypedValue : Java.Lang.Object
	{
		public TypedValue () { }
		public int ResourceId { get; set; }

		public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			// A null metrics falls back to the fixed screen here, where Android's applyDimension
			// would throw NullPointerException.
			metrics ??= DisplayMetrics.Screen;
			switch (unit) {
			case ComplexUnitType.Dip: return value * metrics.Density;
			case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
			case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
			case ComplexUnitType.In: return value * metrics.Xdpi;
			case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
			default: return value;
			}
		}
	}

	public enum LogPriority
	{
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6,
	}

	/// <summary>Android's log: lines go to standard error as "P/tag: message".</summary>
	public static class Log
	{
		public static int WriteLine (LogPriority priority, string tag, string msg)
		{
			string p = priority switch {
				LogPriority.Verbose => "V", LogPriority.Debug => "D", LogPriority.Info => "I",
				LogPriority.Warn => "W", LogPriority.Error => "E", _ => "A",
			};
			string line = p + "/" + tag + ": " + msg;
			Console.Error.WriteLine (line);
			return line.Length;
		}

		public static int Debug (string tag, string msg) => WriteLine (LogPriority.Debug, tag, msg);
		public static int Error (string tag, string msg) => WriteLine (LogPriority.Error, tag, msg);
		public static int Error (string tag, string format, params object[] args) => WriteLine (LogPriority.Error, tag, string.Format (format, args));
		public static int Info (string tag, string msg) => WriteLine (LogPriority.Info, tag, msg);
	}

	[Flags]
	public enum Base64Flags
	{
		Default = 0,
		NoPadding = 1,
		NoWrap = 2,
		Crlf = 4,
		UrlSafe = 8,
	}

	/// <summary>Android's Base64: Default wraps encoded lines at 76 characters; decoding ignores line breaks.</summary>
	public static class Base64
	{
		public static string EncodeToString (byte[] input, Base64Flags flags)
		{
			string s = Convert.ToBase64String (input);
			if ((flags & Base64Flags.UrlSafe) != 0)
				s = s.Replace ('+', '-').Replace ('/', '_');
			if ((flags & Base64Flags.NoPadding) != 0)
				s = s.TrimEnd ('=');
			if ((flags & Base64Flags.NoWrap) != 0)
				return s;
			string nl = (flags & Base64Flags.Crlf) != 0 ? "\r\n" : "\n";
			var sb = new System.Text.StringBuilder ();
			for (int i = 0; i < s.Length; i += 76)
				sb.Append (s, i, Math.Min (76, s.Length - i)).Append (nl);
			return sb.ToString ();
		}

		public static byte[] Decode (string str, Base64Flags flags)
		{
			var sb = new System.Text.StringBuilder (str.Length);
			foreach (char c in str) {
				if (char.IsWhiteSpace (c))
					continue;
				// The flags are ignored, so '-' and '_' always decode as '+' and '/'; Android
				// accepts them only with UrlSafe and otherwise throws 'bad base-64'.
				sb.Append (c == '-' ? '+' : c == '_' ? '/' : c);
			}
			while (sb.Length % 4 != 0)
				sb.Append ('=');
			try {
				return Convert.FromBase64String (sb.ToString ());
			} catch (FormatException e) {
				throw new Java.Lang.IllegalArgumentException ("bad base-64");
			}
		}
	}
}
