// Stand-in for Android's Color: an ARGB colour value, as Mono.Android binds it (a struct).
using System;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color : IEquatable<Color>
	{
		readonly int argb;

		public Color (int argb) { this.argb = argb; }
		public Color (byte r, byte g, byte b, byte a) { argb = (a << 24) | (r << 16) | (g << 8) | b; }

		public byte A => (byte) ((argb >> 24) & 0xff);
		public byte R => (byte) ((argb >> 16) & 0xff);
		public byte G => (byte) ((argb >> 8) & 0xff);
		public byte B => (byte) (argb & 0xff);

		public int ToArgb () => argb;

		public static Color Argb (int alpha, int red, int green, int blue) => new Color ((byte) red, (byte) green, (byte) blue, (byte) alpha);
		public static Color Rgb (int red, int green, int blue) => new Color ((byte) red, (byte) green, (byte) blue, (byte) 255);

		/// <summary>"#RRGGBB", "#AARRGGBB" or a colour name (red, blue, ...); throws on anything else, as Android does.</summary>
		public static Color ParseColor (string colorString)
		{
			if (colorString == null)
				throw new ArgumentNullException (nameof (colorString));
			if (colorString.Length > 0 && colorString[0] == '#') {
				string hex = colorString.Substring (1);
				if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse (hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) {
					if (hex.Length == 6)
						v |= 0xff000000;
					return new Color (unchecked ((int) v));
				}
				throw new Java.Lang.IllegalArgumentException ("Unknown color");
			}
			// Only these names are known here; Android's parseColor also accepts grey, lightgrey,
			// darkgrey, aqua, fuchsia, lime, maroon, navy, olive, purple, silver and teal, which
			// throw "Unknown color" in this stub.
			switch (colorString.ToLowerInvariant ()) {
			case "black": return Black;
			case "darkgray": return new Color (unchecked ((int) 0xff444444));
			case "gray": return Gray;
			case "lightgray": return LightGray;
			case "white": return White;
			case "red": return Red;
			case "green": return new Color (unchecked ((int) 0xff00ff00));
			case "blue": return new Color (unchecked ((int) 0xff0000ff));
			case "yellow": return new Color (unchecked ((int) 0xffffff00));
			case "cyan": return new Color (unchecked ((int) 0xff00ffff));
			case "magenta": return new Color (unchecked ((int) 0xffff00ff));
			case "transparent": return Transparent;
			}
			throw new Java.Lang.IllegalArgumentException ("Unknown color");
		}

		public static Color Black => new Color (unchecked ((int) 0xff000000));
		public static Color Gray => new Color (unchecked ((int) 0xff888888));
		public static Color LightGray => new Color (unchecked ((int) 0xffcccccc));
		public static Color White => new Color (unchecked ((int) 0xffffffff));
		public static Color Red => new Color (unchecked ((int) 0xffff0000));
		public static Color Orange => new Color (unchecked ((int) 0xffffa500));
		public static Color DarkGreen => new Color (unchecked ((int) 0xff006400));
		public static Color Transparent => new Color (0);

		public static implicit operator int (Color color) => color.argb;

		public static bool operator == (Color a, Color b) => a.argb == b.argb;
		public static bool operator != (Color a, Color b) => a.argb != b.argb;
		public bool Equals (Color other) => argb == other.argb;
		public override bool Equals (object obj) => obj is Color c && c.argb == argb;
		public override int GetHashCode () => argb;
		public override string ToString () => "#" + ((uint) argb).ToString ("X8", CultureInfo.InvariantCulture);
	}
}
