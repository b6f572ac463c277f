// Stand-in for Android's Typeface: a font of the app's assets (nothing is rendered with it).
using System;

namespace Android.Graphics
{
	[Flags]
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
	}

	public class Typeface : Java.Lang.Object
	{
		Typeface () { }

		/// <summary>A font from the app's assets; throws when the asset is missing, as Android does.</summary>
		public static Typeface CreateFromAsset (Android.Content.Res.AssetManager mgr, string path)
		{
			try {
				using (mgr.Open (path)) { }
			} catch (System.Exception) {
				throw new Java.Lang.RuntimeException ("Font asset not found " + path);
			}
			return new Typeface ();
		}
	}
}
