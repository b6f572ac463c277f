// Stand-in for the Android Support library's DrawableCompat (v4): tinting a drawable (kept as its
// colour filter).
using Android.Graphics;

namespace Android.Support.V4.Graphics.Drawable
{
	using Drawable = Android.Graphics.Drawables.Drawable;

	public static class DrawableCompat
	{
		public static Drawable Wrap (Drawable drawable) => drawable;

		public static void SetTint (Drawable drawable, int tint) =>
			drawable.SetColorFilter (new Color (tint), PorterDuff.Mode.SrcIn);

		public static void SetTint (Drawable drawable, Color tint) =>
			drawable.SetColorFilter (tint, PorterDuff.Mode.SrcIn);
	}
}
