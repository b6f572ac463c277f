// Stand-in for Android's Typeface: a font by name and style (nothing is rendered with it).
using System;

namespace Android.Graphics
{
	[Flags]
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public class Typeface : Java.Lang.Object
	{
		Typeface (string family, TypefaceStyle style) { FamilyName = family; Style = style; }

		/// <summary>The font's family name, or the asset file it came from.</summary>
		public string FamilyName { get; }
		public TypefaceStyle Style { get; }

		public static readonly Typeface Default = new Typeface ("sans-serif", TypefaceStyle.Normal);

		public static Typeface Create (Typeface family, TypefaceStyle style) => new Typeface ((family ?? Default).FamilyName, style);
		public static Typeface Create (string familyName, TypefaceStyle style) => new Typeface (familyName ?? Default.FamilyName, style);

		/// <summary>A font from the app's assets; throws when the asset is missing, as Android does.</summary>
		public static Typeface CreateFromAsset (Android.Content.Res.AssetManager mgr, string path)
		{
			try {
				using (mgr.Open (path)) { }
			} catch (System.Exception) {
				throw new Java.Lang.RuntimeException ("Font asset not found " + path);
			}
			return new Typeface (path, TypefaceStyle.Normal);
		}
	}
}
